// Stand-in for Unity's UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle: an untyped view of a
// load operation's handle.
namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public struct AsyncOperationHandle
    {
        private readonly IAssetLoadOperation m_Operation;

        internal AsyncOperationHandle(IAssetLoadOperation operation)
        {
            m_Operation = operation;
        }

        /// <summary>
        /// Without an operation this reads None, while Addressables throws on an invalid handle.
        /// </summary>
        public AsyncOperationStatus Status => m_Operation != null ? m_Operation.Status : AsyncOperationStatus.None;

        public object Result => m_Operation?.Result;

        public bool IsDone => Status != AsyncOperationStatus.None;
    }
}
