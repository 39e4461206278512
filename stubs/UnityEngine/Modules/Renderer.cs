// Stand-in for Unity's UnityEngine.Renderer: keeps its materials, bounds and enabled flag (nothing is drawn).
namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material[] m_Materials = new Material[0];
        [SerializeField] private Bounds m_Bounds;

        private bool m_OwnsFirstMaterial;

        public bool enabled
        {
            get => m_Enabled;
            set => m_Enabled = value;
        }

        // Like Unity, reading gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (m_Materials.Length == 0 || m_Materials[0] == null)
                {
                    return null;
                }
                if (!m_OwnsFirstMaterial)
                {
                    m_Materials[0] = new Material(m_Materials[0]);
                    m_OwnsFirstMaterial = true;
                }
                return m_Materials[0];
            }
            set
            {
                if (m_Materials.Length == 0)
                {
                    m_Materials = new Material[1];
                }
                m_Materials[0] = value;
                m_OwnsFirstMaterial = false;
            }
        }

        public Material[] sharedMaterials
        {
            get => (Material[])m_Materials.Clone();
            set
            {
                m_Materials = (Material[])value.Clone();
                m_OwnsFirstMaterial = false;
            }
        }

        /// <summary>
        /// Here the bounds are only the stored value and never follow the object's transform or
        /// mesh; Unity computes them as the renderer's world-space box.
        /// </summary>
        public Bounds bounds
        {
            get => m_Bounds;
            set => m_Bounds = value;
        }
    }
}
