// Stand-in for Unity's UnityEngine.Collider: keeps its enabled flag (there is no physics).
namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] private bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set => m_Enabled = value;
        }
    }
}
