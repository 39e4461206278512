/*
 * Base for world objects a creature can activate or walk through; subclasses override the empty
 * activation and trigger hooks.
 */
using UnityEngine;

public class ActivatableObject : WorldObject
{
    public const float acceptTime = 0.35f;

    public virtual void OnActivated(WorldCreatureController controller)
    {

    }

    public virtual void OnTriggerExited()
    {
        
    }
    public virtual void OnTriggerEntered()
    {
        
    }
}
