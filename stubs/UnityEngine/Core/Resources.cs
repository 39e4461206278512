// Stand-in for Unity's UnityEngine.Resources: loads the game's JSON assets by key (their path under AssetRoot
// without ".json"); a loaded asset is kept and shared. A prefab loads as its template GameObject.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private sealed class DoneOperation : AsyncOperation
        {
            public DoneOperation()
            {
                progress = 1f;
                isDone = true;
            }
        }

        // The folder of the asset files: Assets beside the program (src/Assets is copied there).
        public static string AssetRoot { get; set; } = Path.Combine(AppContext.BaseDirectory, "Assets");

        public static T Load<T>(string path) where T : Object => AssetFiles.Convert(AssetFiles.Load(path), typeof(T), false) as T;

        public static AsyncOperation UnloadUnusedAssets() => new DoneOperation();
    }
}
