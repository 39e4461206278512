// Stand-in for Unity's UnityEngine.AsyncOperation: an operation finished over frames (scene loads, web requests).
// Setting isDone raises completed; a handler added after completion runs at once.
using System;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        private bool m_IsDone;
        private Action<AsyncOperation> m_Completed;

        public AsyncOperation() { }

        public bool isDone
        {
            get => m_IsDone;
            protected set
            {
                bool finished = value && !m_IsDone;
                m_IsDone = value;
                if (!finished) return;
                Action<AsyncOperation> handlers = m_Completed;
                m_Completed = null;
                handlers?.Invoke(this);
            }
        }

        public float progress { get; protected set; }

        public bool allowSceneActivation { get; set; } = true;

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (m_IsDone) value?.Invoke(this);
                else m_Completed += value;
            }
            remove => m_Completed -= value;
        }
    }
}
