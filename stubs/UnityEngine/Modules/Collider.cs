// Stand-in for Unity's UnityEngine.Collider: a shape that rays hit and triggers overlap (see Physics); keeps its
// enabled and trigger flags.
namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private bool m_IsTrigger;

        public bool enabled
        {
            get => m_Enabled;
            set => m_Enabled = value;
        }

        public bool isTrigger
        {
            get => m_IsTrigger;
            set => m_IsTrigger = value;
        }

        // The distance along the ray to where it enters the shape, with the normal there; false when it misses or
        // starts inside.
        internal virtual bool Intersect(Ray ray, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            return false;
        }

        // The world-space box around the shape.
        internal virtual void WorldBounds(out Vector3 min, out Vector3 max)
        {
            min = max = transform.position;
        }
    }
}
