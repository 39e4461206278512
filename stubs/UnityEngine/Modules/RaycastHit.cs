// Stand-in for Unity's UnityEngine.RaycastHit: what a ray hit (with no physics, rays hit nothing).
namespace UnityEngine
{
    public struct RaycastHit
    {
        private Vector3 m_Point;
        private Collider m_Collider;

        public Vector3 point => m_Point;

        public Transform transform => m_Collider != null ? m_Collider.transform : null;
    }
}
