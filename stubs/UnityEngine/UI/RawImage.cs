// Stand-in for Unity's UnityEngine.UI.RawImage: keeps its texture (nothing is drawn).
namespace UnityEngine.UI
{
    public class RawImage : Graphic
    {
        [SerializeField]
        private Texture m_Texture;

        public Texture texture
        {
            get => m_Texture;
            set => m_Texture = value;
        }
    }
}
