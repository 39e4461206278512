// Stand-in for Unity's UnityEngine.Behaviour: a component that can be enabled; toggling it raises OnEnable/OnDisable.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (m_GameObject != null && m_GameObject.m_Live && !m_Destroyed) Lifecycle.Sync(this);
            }
        }

        internal override bool IsEnabled => m_Enabled;
    }
}
