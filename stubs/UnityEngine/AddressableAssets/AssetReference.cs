// Stand-in for Unity's UnityEngine.AddressableAssets.AssetReference: names an asset by key (the asset's key under
// src/Assets) and loads it through Resources, completing on a later frame.
using System;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    [Serializable]
    public class AssetReference
    {
        [SerializeField] private string m_AssetGUID;

        private AsyncOperationHandle m_Handle;

        public object RuntimeKey => m_AssetGUID;

        public bool IsDone => m_Handle.IsDone;

        public AsyncOperationHandle OperationHandle => m_Handle;

        public AsyncOperationHandle<TObject> LoadAssetAsync<TObject>() where TObject : Object
        {
            AsyncOperationHandle<TObject> handle = new AsyncOperationHandle<TObject>(new AssetLoadOperation<TObject>(m_AssetGUID));
            m_Handle = handle;
            return handle;
        }

        public void ReleaseAsset()
        {
            m_Handle = default;
        }
    }
}
