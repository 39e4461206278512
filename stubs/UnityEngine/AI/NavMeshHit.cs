// Stand-in for Unity's UnityEngine.AI.NavMeshHit: the point found on the navigation mesh.
namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
    }
}
