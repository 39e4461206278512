// Stand-in for Unity's UnityEngine.Texture: a blank texture that keeps its size.
namespace UnityEngine
{
    public class Texture : Object
    {
        [SerializeField] protected int m_Width;
        [SerializeField] protected int m_Height;

        public int width => m_Width;

        public int height => m_Height;
    }
}
