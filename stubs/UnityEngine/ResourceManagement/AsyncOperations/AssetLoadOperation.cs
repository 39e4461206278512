// Stand-in for the operation behind Addressables' AsyncOperationHandle: loads an asset by key through Resources
// on the first frame after it was started, then raises its Completed callbacks.
using System;
using System.Collections.Generic;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    internal interface IAssetLoadOperation
    {
        AsyncOperationStatus Status { get; }

        object Result { get; }
    }

    internal class AssetLoadOperation<TObject> : IAssetLoadOperation where TObject : Object
    {
        private readonly string m_Key;
        private readonly int m_StartFrame;
        private readonly List<Action<AsyncOperationHandle<TObject>>> m_Completed = new List<Action<AsyncOperationHandle<TObject>>>();

        public AssetLoadOperation(string key)
        {
            m_Key = key;
            m_StartFrame = Time.frameCount;
            EngineLoop.FrameTick += OnFrame;
        }

        public AsyncOperationStatus Status { get; private set; }

        public TObject Result { get; private set; }

        object IAssetLoadOperation.Result => Result;

        public bool IsDone => Status != AsyncOperationStatus.None;

        // A callback added after completion runs at once, as in Addressables.
        public void AddCompleted(Action<AsyncOperationHandle<TObject>> callback)
        {
            if (IsDone)
            {
                callback(new AsyncOperationHandle<TObject>(this));
                return;
            }
            m_Completed.Add(callback);
        }

        public void RemoveCompleted(Action<AsyncOperationHandle<TObject>> callback)
        {
            m_Completed.Remove(callback);
        }

        private void OnFrame()
        {
            if (Time.frameCount <= m_StartFrame)
            {
                return;
            }
            EngineLoop.FrameTick -= OnFrame;
            // The key is looked up only as a Resources path, so an asset that is reachable only
            // through an Addressables address or label fails here.
            Result = Resources.Load<TObject>(m_Key);
            Status = Result != null ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
            AsyncOperationHandle<TObject> handle = new AsyncOperationHandle<TObject>(this);
            foreach (Action<AsyncOperationHandle<TObject>> callback in m_Completed.ToArray())
            {
                callback(handle);
            }
            m_Completed.Clear();
        }
    }
}
