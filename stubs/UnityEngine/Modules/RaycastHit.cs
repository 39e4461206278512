// Stand-in for Unity's UnityEngine.RaycastHit: what a ray hit, where, with the surface's normal and the distance along the ray.
namespace UnityEngine
{
    public struct RaycastHit
    {
        private Vector3 m_Point;
        private Vector3 m_Normal;
        private float m_Distance;
        private Collider m_Collider;

        internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
        {
            m_Collider = collider;
            m_Point = point;
            m_Normal = normal;
            m_Distance = distance;
        }

        public Vector3 point => m_Point;

        public Vector3 normal => m_Normal;

        public float distance => m_Distance;

        public Collider collider => m_Collider;

        public Transform transform => m_Collider != null ? m_Collider.transform : null;
    }
}
