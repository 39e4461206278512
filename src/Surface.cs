/*
 * Walk area tagged with a surface type used by navmesh agent behaviour.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class Surface : WalkArea
{
    public NavMeshAgentBehaviour.WorldSurfaceType surfaceType;
}
