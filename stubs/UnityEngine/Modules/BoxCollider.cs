// Stand-in for Unity's UnityEngine.BoxCollider: a box (center and size in the object's space, scaled by its local
// scale and turned by its rotation) that rays hit.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Intersect runs a slab test in the box's own space, and WorldBounds adds up the rotated half
    /// extents around the world centre.
    /// </summary>
    public class BoxCollider : Collider
    {
        [SerializeField] private Vector3 m_Center;
        [SerializeField] private Vector3 m_Size = new Vector3(1f, 1f, 1f);

        public Vector3 center
        {
            get => m_Center;
            set => m_Center = value;
        }

        public Vector3 size
        {
            get => m_Size;
            set => m_Size = value;
        }

        private Vector3 HalfSize()
        {
            // Here and in WorldCenter only the local scale counts, whereas Unity's box follows the
            // world (lossy) scale, so a scaled parent changes Unity's box but not this one.
            Vector3 s = transform.localScale;
            return new Vector3(Math.Abs(m_Size.x * s.x), Math.Abs(m_Size.y * s.y), Math.Abs(m_Size.z * s.z)) / 2f;
        }

        private Vector3 WorldCenter()
        {
            Vector3 s = transform.localScale;
            return transform.position + transform.rotation * new Vector3(m_Center.x * s.x, m_Center.y * s.y, m_Center.z * s.z);
        }

        // The slab test in the box's own space.
        internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
        {
            Quaternion q = transform.rotation;
            var inverse = new Quaternion(-q.x, -q.y, -q.z, q.w);
            Vector3 o = inverse * (ray.origin - WorldCenter());
            Vector3 d = inverse * ray.direction;
            Vector3 h = HalfSize();
            float[] origin = { o.x, o.y, o.z }, dir = { d.x, d.y, d.z }, half = { h.x, h.y, h.z };
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            int axis = 0;
            distance = 0f;
            normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                if (dir[i] == 0f)
                {
                    if (Math.Abs(origin[i]) > half[i]) return false;
                    continue;
                }
                float t1 = (-half[i] - origin[i]) / dir[i], t2 = (half[i] - origin[i]) / dir[i];
                if (Math.Min(t1, t2) > near)
                {
                    near = Math.Min(t1, t2);
                    axis = i;
                }
                far = Math.Min(far, Math.Max(t1, t2));
            }
            if (near < 0f || near > far) return false;
            var local = new float[3];
            local[axis] = dir[axis] > 0f ? -1f : 1f;
            distance = near;
            normal = q * new Vector3(local[0], local[1], local[2]);
            return true;
        }

        internal override void WorldBounds(out Vector3 min, out Vector3 max)
        {
            Quaternion q = transform.rotation;
            Vector3 h = HalfSize();
            Vector3 ax = q * new Vector3(h.x, 0f, 0f), ay = q * new Vector3(0f, h.y, 0f), az = q * new Vector3(0f, 0f, h.z);
            var extent = new Vector3(
                Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
                Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            Vector3 c = WorldCenter();
            min = c - extent;
            max = c + extent;
        }
    }
}
