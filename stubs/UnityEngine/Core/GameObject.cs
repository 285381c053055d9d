// Stand-in for UnityEngine.GameObject (headless engine stand-in): components, activation, tags and layers,
// lookups and SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isPrefab;
        internal SceneManagement.Scene sceneOf;
        bool active = true;
        Transform trans;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            isPrefab = Engine.BuildingPrefab;
            sceneOf = Engine.SceneForNewObjects;
            bool rect = types.Contains(typeof(RectTransform));
            trans = rect ? new RectTransform() : new Transform();
            trans.Attach(this);
            components.Add(trans);
            Engine.Register(this);
            foreach (var t in types) if (t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t);
        }

        public Transform transform => trans;
        /// <summary>
        /// Any string is accepted and kept as the tag here, whereas Unity throws when the tag is
        /// not defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is stored as the layer here, whereas Unity accepts only 0 to 31 and logs an
        /// error for other values.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (trans.parent == null || trans.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            Engine.RefreshActivation(this);
        }

        internal void ReplaceTransform(Transform replacement)
        {
            replacement.Attach(this);
            replacement.CopyFrom(trans);
            int i = components.IndexOf(trans);
            components[i] = replacement;
            trans = replacement;
        }

        // Components
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return trans;
            if (type == typeof(RectTransform))
            {
                if (!(trans is RectTransform)) ReplaceTransform(new RectTransform());
                return trans;
            }
            if (type.IsAbstract) { Debug.LogError("Cannot add component of abstract type " + type.Name); return null; }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var needed in new[] { req.m_Type0, req.m_Type1 })
                    if (needed != null && GetComponent(needed) == null) AddComponent(needed);
            var c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            components.Add(c);
            Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public Component[] GetComponents(Type type) => components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return null;
            var own = GetComponent(type);
            if (own != null) return own;
            foreach (var child in trans.children)
            {
                var found = child.gameObject.GetComponentInChildren(type, includeInactive);
                if (found != null) return found;
            }
            return null;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var res = new List<Component>();
            CollectInChildren(type, includeInactive, res);
            return res.ToArray();
        }
        void CollectInChildren(Type type, bool includeInactive, List<Component> res)
        {
            if (!includeInactive && !activeInHierarchy) return;
            res.AddRange(GetComponents(type));
            foreach (var child in trans.children) child.gameObject.CollectInChildren(type, includeInactive, res);
        }
        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));
        public Component GetComponentInParent(Type type)
        {
            for (var t = trans; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy)
                {
                    var c = t.gameObject.GetComponent(type);
                    if (c != null) return c;
                }
            return null;
        }

        // Messages
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed)
                    received |= Engine.Message(mb, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // Lookups
        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (var go in Engine.LiveGameObjects())
                    if (go.trans.parent == null && go.name == parts[0] && go.activeInHierarchy)
                    {
                        var t = parts.Length > 1 ? go.trans.Find(parts[1]) : go.trans;
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            return Engine.LiveGameObjects().FirstOrDefault(go => go.name == name && go.activeInHierarchy);
        }
    }
}
