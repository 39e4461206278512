// Stand-in for Unity's UnityEngine.Canvas: the root of a UI tree; keeps its sorting order (nothing is drawn).
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        [SerializeField]
        private int m_SortingOrder;

        public int sortingOrder
        {
            get => m_SortingOrder;
            set => m_SortingOrder = value;
        }
    }
}
