// Instantiate for the headless engine stand-in: clones a hierarchy, copying only the fields Unity would
// serialize (public or [SerializeField], not [NonSerialized]) and remapping references that point inside
// the cloned hierarchy to their copies, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            var map = new Dictionary<Object, Object>();
            if (srcGo == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var created = new List<Component>();
            var root = CopyObject(srcGo, map, created);
            root.name = srcGo.name + "(Clone)";
            foreach (var pair in map.ToArray())
                if (pair.Key is Component c) CopyFields(c, pair.Value, map, 0);

            var t = root.transform;
            if (position.HasValue)
            {
                t.SetParent(parent, false);
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            else if (parent != null)
            {
                var worldPos = srcGo.transform.position; var worldRot = srcGo.transform.rotation;
                t.SetParent(parent, false);
                if (worldSpace) { t.position = worldPos; t.rotation = worldRot; }
            }
            foreach (var c in created) if (c is MonoBehaviour mb) { mb.queued = false; Engine.RegisterBehaviour(mb); }
            foreach (var c in created) if (c is MonoBehaviour mb) Engine.RefreshBehaviour(mb);
            return map[original];
        }

        static GameObject CopyObject(GameObject src, Dictionary<Object, Object> map, List<Component> created)
        {
            var go = src.transform is RectTransform ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
            go.tag = src.tag;
            go.layer = src.layer;
            if (!src.activeSelf) go.SetActive(false);
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(go);
                go.components.Add(copy);
                created.Add(copy);
                if (copy is MonoBehaviour mb) mb.queued = true;
                map[c] = copy;
            }
            foreach (var child in src.transform.children)
            {
                var childCopy = CopyObject(child.gameObject, map, created);
                childCopy.transform.SetParent(go.transform, false);
            }
            return go;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in SerializedFields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, depth));
        }

        static object CopyValue(object v, Type type, Dictionary<Object, Object> map, int depth)
        {
            if (v == null)
            {
                if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
                if (IsList(type)) return Activator.CreateInstance(type);
                // Any other null field, such as one of a [Serializable] class, stays null in the
                // copy, unlike Unity's serialization-based Instantiate, which gives such a field a
                // new instance.
                return null;
            }
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var vt = v.GetType();
            if (vt.IsPrimitive || vt.IsEnum || v is string || v is decimal || depth > 10) return v;
            if (vt.IsArray)
            {
                var src = (Array)v;
                var arr = Array.CreateInstance(vt.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++) arr.SetValue(CopyValue(src.GetValue(i), vt.GetElementType(), map, depth + 1), i);
                return arr;
            }
            if (IsList(vt))
            {
                var list = (IList)Activator.CreateInstance(vt);
                var elem = vt.GetGenericArguments()[0];
                foreach (var item in (IList)v) list.Add(CopyValue(item, elem, map, depth + 1));
                return list;
            }
            if (vt.IsValueType && vt.Namespace != null && vt.Namespace.StartsWith("UnityEngine")) return v;
            var copy = vt.IsValueType ? Activator.CreateInstance(vt) : Activator.CreateInstance(vt, true);
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        static FieldInfo[] SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var cached)) return cached;
            var fields = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0 && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType, 0))
                        fields.Add(f);
            return fieldCache[type] = fields.ToArray();
        }

        static bool IsSerializable(Type t, int depth)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (depth > 1) return false;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), depth + 1);
            if (IsList(t)) return IsSerializable(t.GetGenericArguments()[0], depth + 1);
            if (t.IsValueType && t.Namespace != null && t.Namespace.StartsWith("UnityEngine")) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsGenericType) return false;
            return (t.Attributes & TypeAttributes.Serializable) != 0;
        }
    }
}
