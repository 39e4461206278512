/*
 * Hides the start and end marker meshes whenever the object is enabled, and skips any that are
 * unassigned.
 */
using UnityEngine;

public class OffMeshTeleport : WorldObject
{
    public MeshRenderer start;
    public MeshRenderer end;

    void OnEnable()
    {
        if(start != null)
            start.enabled = false;
        if(end != null)
            end.enabled = false;
    }
}
