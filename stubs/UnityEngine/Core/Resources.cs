// Stand-in for UnityEngine.Resources (headless engine stand-in): text assets are the files of src/Resources
// copied beside the build; prefabs and other assets are the ones the host registers by path; any other art
// that is asked for is a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
        static readonly string[] textExtensions = { ".txt", ".json", ".csv", ".bytes", ".xml", ".html" };

        /// <summary>The host registers a prefab template or an asset under its Resources path.</summary>
        public static void Register(string path, Object asset) => registered[path] = asset;

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type type)
        {
            if (registered.TryGetValue(path, out var asset))
            {
                if (type.IsInstanceOfType(asset)) return asset;
                if (asset is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            }
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                string file = textExtensions.Select(e => Path.Combine(AppContext.BaseDirectory, "Resources", path + e)).FirstOrDefault(File.Exists);
                if (file != null) return registered[path] = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
                return null;
            }
            if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject) || typeof(ScriptableObject).IsAssignableFrom(type)
                || type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null)
                return null;
            // A path that was never registered and has no text file gives a new blank object of
            // the asked type here, whereas Unity returns null for a missing resource.
            var placeholder = (Object)Activator.CreateInstance(type);
            placeholder.name = Path.GetFileName(path);
            return registered[path] = placeholder;
        }

        public static T[] LoadAll<T>(string path) where T : Object
            => registered.Where(kv => kv.Key == path || kv.Key.StartsWith(path + "/")).Select(kv => kv.Value).OfType<T>().ToArray();

        internal static void Clear() => registered.Clear();
    }

    public class TextAsset : Object
    {
        readonly string content;
        public TextAsset() : this("") { }
        public TextAsset(string text) { content = text; }
        public string text => content;
        public override string ToString() => content;
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            Engine.CallIfPresent(so, "Awake");
            Engine.CallIfPresent(so, "OnEnable");
            return so;
        }
    }
}
