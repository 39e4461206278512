// Stand-in for Unity's UnityEngine.SceneManagement.SceneManager: loads the scene file Scenes/<name> from the assets.
// A single load destroys the root objects not kept by DontDestroyOnLoad, builds the new roots, runs their
// Awake/OnEnable, then raises sceneLoaded; LoadSceneAsync does the same over the next frames.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        private sealed class LoadOperation : AsyncOperation
        {
            internal readonly string m_Name;
            internal readonly LoadSceneMode m_Mode;

            internal LoadOperation(string name, LoadSceneMode mode)
            {
                m_Name = name;
                m_Mode = mode;
            }

            // One frame to load, then the activation once allowed.
            internal bool Step()
            {
                if (progress < 0.9f)
                {
                    progress = 0.9f;
                    return false;
                }
                if (!allowSceneActivation) return false;
                Load(m_Name, m_Mode);
                progress = 1f;
                isDone = true;
                return true;
            }
        }

        private static readonly List<LoadOperation> s_Operations = new List<LoadOperation>();

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => new Scene(Lifecycle.ActiveSceneName);

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        /// <summary>
        /// The scene loads within this call, whereas Unity's LoadScene finishes the load in the
        /// next frame, so here the new scene's objects exist as soon as the call returns.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Load(sceneName, mode);

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var operation = new LoadOperation(sceneName, mode);
            s_Operations.Add(operation);
            return operation;
        }

        internal static void StepOperations()
        {
            if (s_Operations.Count > 0 && s_Operations[0].Step()) s_Operations.RemoveAt(0);
        }

        private static void Load(string name, LoadSceneMode mode)
        {
            FrameSynchronizationContext.Install();
            List<GameObject> roots = AssetFiles.BuildScene(name);
            if (roots == null)
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            if (mode == LoadSceneMode.Single)
            {
                Lifecycle.DestroyScene();
                Lifecycle.ActiveSceneName = name;
            }
            foreach (GameObject root in roots) Lifecycle.MakeLive(root, name);
            foreach (GameObject root in roots) Lifecycle.SyncTree(root);
            Lifecycle.ProcessDestroys();
            sceneLoaded?.Invoke(new Scene(name), mode);
        }
    }
}
