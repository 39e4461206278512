// Stand-in for Unity's UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle<TObject>: the handle of
// an asset load, done on a later frame.
using System;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    /// <summary>
    /// Only Completed is exposed here; the Addressables handle also offers Status, Result and
    /// IsDone.
    /// </summary>
    public struct AsyncOperationHandle<TObject> where TObject : Object
    {
        private readonly AssetLoadOperation<TObject> m_Operation;

        internal AsyncOperationHandle(AssetLoadOperation<TObject> operation)
        {
            m_Operation = operation;
        }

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
