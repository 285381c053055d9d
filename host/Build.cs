/*
 * Helpers that create GameObjects, components, colliders, assets and cameras in code, in place of
 * editor-made scenes and prefabs. Each returns what it made so that builders can go on wiring
 * fields. The name-defaulting helpers all go through Obj, so placement and parenting follow one
 * rule.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Host
{
    /// <summary>Small helpers the scene and prefab builders share.</summary>
    static class Build
    {
        public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
        {
            var go = new GameObject(name);
            // SetParent is called with worldPositionStays false, so the position set next is local
            // to the parent. Without a parent it is a world position.
            if (parent != null) go.transform.SetParent(parent, false);
            go.transform.localPosition = new Vector3(x, y, z);
            return go;
        }

        /// <summary>
        /// The object is named after the component type: Single&lt;PoolManager&gt;() makes an
        /// object called "PoolManager".
        /// </summary>
        public static T Single<T>(Transform parent = null) where T : Component => Obj(typeof(T).Name, parent).AddComponent<T>();

        public static T Child<T>(Transform parent, string name = null, float x = 0, float y = 0) where T : Component
            => Obj(name ?? typeof(T).Name, parent, x, y).AddComponent<T>();

        /// <summary>
        /// Names get the index as a suffix: Children&lt;Image&gt;(t, 3, "Star") gives Star0, Star1
        /// and Star2, all at the parent's origin.
        /// </summary>
        public static T[] Children<T>(Transform parent, int count, string name) where T : Component
            => Enumerable.Range(0, count).Select(i => Child<T>(parent, name + i)).ToArray();

        /// <summary>Sets a [SerializeField] private field, as the inspector would.</summary>
        public static void Set(object target, string field, object value)
            => target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).SetValue(target, value);

        /// <summary>
        /// Resources.Load returns null for a missing resource, so callers that read .text on the
        /// result would then throw.
        /// </summary>
        public static TextAsset Text(string resource) => Resources.Load<TextAsset>(resource);

        public static T Asset<T>(string name) where T : ScriptableObject
        {
            // ScriptableObjects must be made through CreateInstance, not with new. The given name
            // is what the asset reports afterwards.
            var asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            return asset;
        }

        public static Sprite Sprite(string name) => new Sprite { name = name };

        public static CircleCollider2D Circle(GameObject go, float radius, bool trigger = false)
        {
            var c = go.AddComponent<CircleCollider2D>();
            c.radius = radius;
            // The collider is solid by default. A trigger reports overlaps without a collision
            // response.
            c.isTrigger = trigger;
            return c;
        }

        public static BoxCollider2D Box(GameObject go, float width, float height)
        {
            var b = go.AddComponent<BoxCollider2D>();
            b.size = new Vector2(width, height);
            return b;
        }

        /// <summary>A panel: the game's panel component beside the DoozyUI element that names it on screen.</summary>
        public static T Panel<T>(string elementName, Transform canvas, bool locksInput = true) where T : Component
        {
            var go = Obj(elementName, canvas);
            var element = go.AddComponent<DoozyUI.UIElement>();
            element.elementName = elementName;
            // Every panel is put in the same "Global" category, so only the element name tells
            // panels apart.
            element.elementCategory = "Global";
            var panel = go.AddComponent<T>();
            // Only components that derive from the game's own UIElement get the input flag; other
            // panel types are added as they are.
            if (panel is Lordarex.UIElement ui) ui.disableGameInputWhenShowing = locksInput;
            return panel;
        }

        public static Camera Camera(Transform holder, bool orthographic, float size)
        {
            var cam = holder.gameObject.AddComponent<Camera>();
            // The MainCamera tag makes this camera the one Camera.main returns, which the WorldMap
            // camera depends on before the puzzle camera exists.
            cam.tag = "MainCamera";
            cam.orthographic = orthographic;
            // For an orthographic camera, size is the half-height in world units. Otherwise it is
            // the vertical field of view in degrees, so Camera(h, false, 60) gives a 60°
            // perspective view.
            if (orthographic) cam.orthographicSize = size; else cam.fieldOfView = size;
            cam.enabled = false;
            return cam;
        }
    }
}
