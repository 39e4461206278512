// Stand-in for Unity's UnityEngine.Sprite: a blank sprite that keeps the texture and rect it was made from.
namespace UnityEngine
{
    public class Sprite : Object
    {
        [SerializeField] private Texture2D m_Texture;
        [SerializeField] private Rect m_Rect;

        public Texture2D texture => m_Texture;

        public Rect rect => m_Rect;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { m_Texture = texture, m_Rect = rect };
        }
    }
}
