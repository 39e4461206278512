// Stand-in for Unity's UnityEngine.Light: keeps its colour and intensity (nothing is lit).
namespace UnityEngine
{
    public class Light : Behaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private float m_Intensity = 1f;

        public Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        public float intensity
        {
            get => m_Intensity;
            set => m_Intensity = value;
        }
    }
}
