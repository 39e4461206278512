// Stand-in for Unity's UnityEngine.Events.UnityEvent: the calls wired in the asset, then the runtime
// listeners in the order added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent
    {
        [SerializeField]
        private PersistentCall[] m_PersistentCalls;
        [NonSerialized]
        private List<UnityAction> listeners;

        public void AddListener(UnityAction call)
        {
            (listeners ??= new List<UnityAction>()).Add(call);
        }

        public void Invoke()
        {
            PersistentCall.InvokeAll(m_PersistentCalls);
            if (listeners == null)
            {
                return;
            }
            // A listener added or removed during the call takes effect from the next Invoke.
            foreach (UnityAction call in listeners.ToArray())
            {
                call();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        [SerializeField]
        private PersistentCall[] m_PersistentCalls;
        [NonSerialized]
        private List<UnityAction<T0>> listeners;

        public void AddListener(UnityAction<T0> call)
        {
            (listeners ??= new List<UnityAction<T0>>()).Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            listeners?.RemoveAll(l => l == call);
        }

        public void Invoke(T0 arg0)
        {
            PersistentCall.InvokeAll(m_PersistentCalls, arg0);
            if (listeners == null)
            {
                return;
            }
            foreach (UnityAction<T0> call in listeners.ToArray())
            {
                call(arg0);
            }
        }
    }
}
