// Stand-in for Unity's UnityEngine.AI.NavMesh: the whole world counts as walkable, so a sampled point is the point itself.
namespace UnityEngine.AI
{
    public static class NavMesh
    {
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }
    }
}
