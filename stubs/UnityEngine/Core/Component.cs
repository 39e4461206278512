// Stand-in for Unity's UnityEngine.Component: something attached to a GameObject; forwards lookups to it.
namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;

        // Lifecycle state, kept here so that engine stand-ins deriving from Component get messages too.
        internal bool m_Awoken;
        internal bool m_Started;
        internal bool m_EnabledNotified;
        internal bool m_Registered;
        internal bool m_StartQueued;

        public GameObject gameObject => m_GameObject;

        public Transform transform => m_GameObject?.transform;

        internal virtual bool IsEnabled => true;

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();

        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();

        public T GetComponentInChildren<T>(bool includeInactive) => m_GameObject.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>(false);
    }
}
