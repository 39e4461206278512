// Stand-in for Unity's UnityEngine.CanvasGroup: keeps the alpha of a UI subtree (nothing is drawn).
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        [SerializeField]
        private float m_Alpha = 1f;

        public float alpha
        {
            get => m_Alpha;
            set => m_Alpha = value;
        }
    }
}
