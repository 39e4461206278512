// Stand-in for Unity's UnityEngine.Material: a blank material that keeps its colour.
namespace UnityEngine
{
    public class Material : Object
    {
        [SerializeField] private Color m_Color = Color.white;

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            m_Color = source.m_Color;
        }

        public Color color
        {
            get => m_Color;
            set => m_Color = value;
        }
    }
}
