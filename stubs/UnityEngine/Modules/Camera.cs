// Stand-in for Unity's UnityEngine.Camera: a perspective camera that projects points and casts rays through screen
// points (nothing is drawn).
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField] private float m_FieldOfView = 60f;

        public float fieldOfView
        {
            get => m_FieldOfView;
            set => m_FieldOfView = value;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = ToCameraSpace(position);
            float halfHeight = (float)Math.Tan(m_FieldOfView * Math.PI / 360.0) * local.z;
            float aspect = (float)Screen.width / Screen.height;
            return new Vector3(
                0.5f + 0.5f * local.x / (halfHeight * aspect),
                0.5f + 0.5f * local.y / halfHeight,
                local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 viewport = WorldToViewportPoint(position);
            return new Vector3(viewport.x * Screen.width, viewport.y * Screen.height, viewport.z);
        }

        // The ray from the camera's position through that screen point (pixels from the bottom left).
        public Ray ScreenPointToRay(Vector3 position)
        {
            float halfHeight = (float)Math.Tan(m_FieldOfView * Math.PI / 360.0);
            float aspect = (float)Screen.width / Screen.height;
            var local = new Vector3(
                (2f * position.x / Screen.width - 1f) * halfHeight * aspect,
                (2f * position.y / Screen.height - 1f) * halfHeight,
                1f);
            return new Ray(transform.position, transform.rotation * local);
        }

        // The point relative to the camera, turned by the inverse of the camera's rotation (the camera looks along +z).
        private Vector3 ToCameraSpace(Vector3 position)
        {
            Quaternion q = transform.rotation;
            return new Quaternion(-q.x, -q.y, -q.z, q.w) * (position - transform.position);
        }
    }
}
