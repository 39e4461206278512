// Stand-in for Unity's UnityEngine.LineRenderer: keeps its line's points (nothing is drawn).
namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
        [SerializeField] private Vector3[] m_Positions = new Vector3[0];

        public int positionCount => m_Positions.Length;

        public Vector3 GetPosition(int index)
        {
            return m_Positions[index];
        }
    }
}
