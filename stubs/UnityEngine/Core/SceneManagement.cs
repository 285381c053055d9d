// Stand-in for UnityEngine.SceneManagement (headless engine stand-in): scenes are built by code that the
// host registers under each scene's name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene : IEquatable<Scene>
    {
        internal string sceneName;
        internal int handle;

        public string name => sceneName;
        public bool IsValid() => handle != 0 && SceneManager.loaded.Contains(this);
        public bool Equals(Scene other) => handle == other.handle;
        public override bool Equals(object obj) => obj is Scene s && Equals(s);
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static readonly List<Scene> loaded = new List<Scene>();
        static int nextHandle = 1;
        static Scene active;

        /// <summary>The host registers the code that builds a scene in place of Unity's scene file.</summary>
        public static void RegisterBuilder(string sceneName, Action build) => builders[sceneName] = build;

        public static Scene GetActiveScene() => active;
        public static Scene GetSceneByName(string name) => loaded.FirstOrDefault(s => s.name == name);

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (!builders.ContainsKey(sceneName)) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings"); return; }
            Engine.RequestSceneLoad(sceneName, mode);
        }

        internal static void Build(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                Engine.DestroyAllForSingleLoad();
                loaded.Clear();
            }
            var scene = new Scene { sceneName = sceneName, handle = nextHandle++ };
            loaded.Add(scene);
            if (mode == LoadSceneMode.Single || loaded.Count == 1) active = scene;
            Engine.BuildScene(scene, builders[sceneName]);
        }

        internal static void Reset() { loaded.Clear(); builders.Clear(); active = default; }
    }
}
