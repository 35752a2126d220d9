// Stand-in for Unity's SceneManager: a scene is a builder the host registers by name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        private static readonly List<(string name, AsyncOperation op)> pending = new List<(string, AsyncOperation)>();
        /// <summary>Loads the scene at the start of the next frame, as Unity does.</summary>
        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName);

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            // Unknown scenes throw here. Unity logs this error and returns null instead.
            if (!EngineHost.HasScene(sceneName))
                throw new ArgumentException($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings.");
            var op = new AsyncOperation(() => Load(sceneName));
            pending.Add((sceneName, op));
            return op;
        }

        private static void Load(string sceneName)
        {
            pending.RemoveAll(p => p.name == sceneName);
            foreach (GameObject root in EngineHost.roots.ToList())
                if (!root.dontDestroyOnLoad && !root.isAsset) root.DestroyNow();
            EngineHost.BuildScene(sceneName);
        }

        internal static void RunPending()
        {
            foreach (var p in pending.ToList()) p.op.Complete();
        }

        internal static void Reset()
        {
            pending.Clear();
        }
    }
}
