// Stand-in for Unity's UnityEngine.Networking.UnityWebRequestAsyncOperation: the running request, awaitable without any extra using.
using System;
using System.Runtime.CompilerServices;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }

        public UnityWebRequest webRequest { get; }

        /// <summary>
        /// This runs inside SendWebRequest, so the operation is already done when it is returned;
        /// in Unity it completes on a later frame.
        /// </summary>
        internal void Finish()
        {
            progress = 1f;
            isDone = true;
        }

        public Awaiter GetAwaiter() => new Awaiter(this);

        public struct Awaiter : INotifyCompletion
        {
            private readonly UnityWebRequestAsyncOperation operation;

            internal Awaiter(UnityWebRequestAsyncOperation operation)
            {
                this.operation = operation;
            }

            public bool IsCompleted => operation.isDone;

            public UnityWebRequest GetResult() => operation.webRequest;

            public void OnCompleted(Action continuation)
            {
                operation.completed += _ => continuation();
            }
        }
    }
}
