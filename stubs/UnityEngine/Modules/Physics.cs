// Stand-in for Unity's UnityEngine.Physics: there is no physics world, so every ray hits nothing.
namespace UnityEngine
{
    public static class Physics
    {
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance)
        {
            return new RaycastHit[0];
        }
    }
}
