/*
 * Counts the users of each character asset so an AssetReference is loaded only once and released
 * when its last user unloads it. LoadCharacter starts the async load for the first caller. Later
 * callers are counted and called back at once if loading is done, and queued if it is still in
 * progress. UnloadCharacter lowers the count and releases the asset at zero. Both dictionaries are
 * static and shared by all callers.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

public static class AddressableAssets {
    private static Dictionary<AssetReference, int> CharactersLoadRequests { get; set; } = new Dictionary<AssetReference, int>();
    private static Dictionary<AssetReference, Queue<System.Action<AsyncOperationHandle>>> QueuedCharactersLoadRequests { get; set; } = new Dictionary<AssetReference, Queue<System.Action<AsyncOperationHandle>>>();

    public static void LoadCharacter(AssetReference assetReference, System.Action<AsyncOperationHandle> successfulLoadCallback) {
        // A key means a load was started for this reference, and IsDone tells whether that load
        // has finished.
        if (CharactersLoadRequests.ContainsKey(assetReference)) {
            if (assetReference.IsDone) {
                successfulLoadCallback.Invoke(assetReference.OperationHandle);
                CharactersLoadRequests[assetReference]++;
                return;
            }

            if (!QueuedCharactersLoadRequests.ContainsKey(assetReference)) {
                QueuedCharactersLoadRequests[assetReference] = new Queue<System.Action<AsyncOperationHandle>>();
            }

            // Queued callbacks are not counted yet; each is counted when it is replayed through
            // LoadCharacter after the load completes.
            QueuedCharactersLoadRequests[assetReference].Enqueue(successfulLoadCallback);
        }
        else {
            // The count starts at 1 for the caller that triggers the load.
            CharactersLoadRequests.Add(assetReference, 1);

            assetReference.LoadAssetAsync<Body>().Completed += delegate(AsyncOperationHandle<Body> operationHandle) {
                successfulLoadCallback(operationHandle);
                if (QueuedCharactersLoadRequests.ContainsKey(assetReference)) {
                    while (QueuedCharactersLoadRequests[assetReference].Any()) {
                        var nextCallback = QueuedCharactersLoadRequests[assetReference].Dequeue();
                        // Re-enters LoadCharacter for each queued callback, which counts it and
                        // invokes it when the reference reports IsDone. For example, two queued
                        // callers would take the count from 1 to 3.
                        LoadCharacter(assetReference, nextCallback);
                    }
                }
            };
        }
    }

    public static void UnloadCharacter(AssetReference assetReference) {
        if (CharactersLoadRequests.ContainsKey(assetReference)) {
            CharactersLoadRequests[assetReference]--;

            // Release happens only when the count reaches exactly zero, and unloading a reference
            // that has no entry does nothing.
            if (CharactersLoadRequests[assetReference] == 0) {
                CharactersLoadRequests.Remove(assetReference);
                assetReference.ReleaseAsset();
            }
        }
    }
}
