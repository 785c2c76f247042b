// Stand-in for UnityEngine.SceneManagement: loading a scene destroys what is not
// DontDestroyOnLoad and raises sceneLoaded. Scenes are not written, so a scene loads empty;
// SceneBuilders lets the host or a test put in what a scene would hold.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal int handle;
        public string name { get; internal set; }
        public override bool Equals(object o) => o is Scene s && s.handle == handle;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        static Scene active = new Scene { handle = 1, name = "boot" };
        static int nextHandle = 2;
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> pending = new List<(string, LoadSceneMode, AsyncOperation)>();

        /// <summary>Stand-in hook: builds the objects that the named scene would hold.</summary>
        public static readonly Dictionary<string, Action> SceneBuilders = new Dictionary<string, Action>();

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene() => active;
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => pending.Add((sceneName, mode, null));
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            pending.Add((sceneName, mode, op));
            return op;
        }

        internal static void RunPendingLoads()
        {
            foreach (var p in pending.ToList())
            {
                if (p.op != null && !p.op.allowSceneActivation) { p.op.progress = 0.9f; continue; }
                pending.Remove(p);
                Load(p.name, p.mode);
                p.op?.Complete();
            }
        }

        static void Load(string sceneName, LoadSceneMode mode)
        {
            var old = active;
            if (mode == LoadSceneMode.Single)
            {
                foreach (var go in GameObject.Live.Where(g => g.transform.parent == null && !g.persistent).ToList()) go.DestroyNow();
                sceneUnloaded?.Invoke(old);
            }
            // Any name loads here, as an empty scene unless SceneBuilders holds a builder for it,
            // unlike Unity, which logs an error and loads nothing for a scene missing from the
            // build settings. The stub's Scene only carries a handle and a name.
            var scene = new Scene { handle = nextHandle++, name = sceneName };
            if (mode == LoadSceneMode.Single) active = scene;
            Time.LevelLoaded();
            if (SceneBuilders.TryGetValue(sceneName, out var build)) build();
            sceneLoaded?.Invoke(scene, mode);
            if (mode == LoadSceneMode.Single) activeSceneChanged?.Invoke(old, scene);
        }

        internal static void Reset()
        {
            pending.Clear();
            active = new Scene { handle = 1, name = "boot" };
            nextHandle = 2;
        }
    }
}
