using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Fills what the scene code left empty with blank placeholders, as art would fill it in the editor: every
    /// null serialized field of an engine or plug-in component type gets a blank child holding that component,
    /// GameObject fields a blank child, and asset fields (sprites, clips, materials, sound cues) a blank asset.
    /// References to the game's own components are never invented: the scene code sets those.
    /// </summary>
    public static class Placeholders
    {
        static readonly Dictionary<Type, Type> concrete = new Dictionary<Type, Type>
        {
            { typeof(TMPro.TMP_Text), typeof(TMPro.TextMeshProUGUI) },
            { typeof(Collider2D), typeof(CircleCollider2D) },
            { typeof(Renderer), typeof(SpriteRenderer) },
            { typeof(UnityEngine.UI.Graphic), typeof(UnityEngine.UI.Image) },
            { typeof(SoundQue), typeof(SoundEffect) },
            { typeof(Texture), typeof(Texture2D) },
        };

        public static void Fill(GameObject root)
        {
            foreach (var component in root.GetComponentsInChildren<MonoBehaviour>(true).ToArray())
                FillObject(component, component.transform);
        }

        /// <summary>Fills an asset's own empty fields (a sound effect's clip, …).</summary>
        public static void FillAsset(ScriptableObject asset) => FillObject(asset, null);

        static void FillObject(object target, Transform owner)
        {
            for (var t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                if (t.Assembly != typeof(BoardManager).Assembly) break;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0 || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
                    var value = f.GetValue(target);
                    // Unity's serializer never leaves a serialized array or list null.
                    if (value == null && f.FieldType.IsArray) f.SetValue(target, value = Array.CreateInstance(f.FieldType.GetElementType(), 0));
                    if (value == null && f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, value = Activator.CreateInstance(f.FieldType));
                    if (f.FieldType.IsArray && value is Array arr)
                    {
                        for (int i = 0; i < arr.Length; i++)
                            if (arr.GetValue(i) == null || (arr.GetValue(i) is UnityEngine.Object o && o == null))
                                arr.SetValue(Make(f.FieldType.GetElementType(), f.Name + i, owner), i);
                    }
                    else if (typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType) && (value == null || (UnityEngine.Object)value == null))
                        f.SetValue(target, Make(f.FieldType, f.Name, owner));
                    else if (value != null && f.FieldType.IsClass && (f.FieldType.Attributes & TypeAttributes.Serializable) != 0 && f.FieldType.Assembly == t.Assembly && !typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType))
                        FillObject(value, owner);
                }
            }
        }

        static object Make(Type type, string name, Transform owner)
        {
            if (concrete.TryGetValue(type, out var c)) type = c;
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                bool engineType = type == typeof(GameObject) || type.Assembly != typeof(BoardManager).Assembly;
                if (!engineType || type.IsAbstract || owner == null) return null;
                var child = new GameObject(name);
                child.transform.SetParent(owner, false);
                return type == typeof(GameObject) ? child : (object)child.AddComponent(type);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                if (type.IsAbstract) return null;
                var so = ScriptableObject.CreateInstance(type);
                so.name = name;
                FillAsset(so);
                return so;
            }
            if (typeof(TextAsset).IsAssignableFrom(type) || type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null) return null;
            var asset = (UnityEngine.Object)Activator.CreateInstance(type);
            asset.name = name;
            return asset;
        }
    }
}
