// Stand-in for Unity's UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle<TObject>: the handle of
// an asset load, done on a later frame.
using System;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public struct AsyncOperationHandle<TObject> where TObject : Object
    {
        private readonly AssetLoadOperation<TObject> m_Operation;

        internal AsyncOperationHandle(AssetLoadOperation<TObject> operation)
        {
            m_Operation = operation;
        }

        public AsyncOperationStatus Status => m_Operation != null ? m_Operation.Status : AsyncOperationStatus.None;

        public TObject Result => m_Operation?.Result;

        public bool IsDone => m_Operation != null && m_Operation.IsDone;

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add => m_Operation.AddCompleted(value);
            remove => m_Operation.RemoveCompleted(value);
        }

        public static implicit operator AsyncOperationHandle(AsyncOperationHandle<TObject> handle)
        {
            return new AsyncOperationHandle(handle.m_Operation);
        }
    }
}
