// Stand-in for UnityEngine's Renderer, SpriteRenderer, MeshRenderer, LineRenderer and
// UnityEngine.Rendering.SortingGroup: they hold the values set on them and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Sorting layer ids by name ("Default" is 0), so a layer set by name can be read back by id and back again.
    static class SortingLayers
    {
        static readonly List<string> names = new List<string> { "Default" };

        internal static int NameToID(string name)
        {
            int i = names.IndexOf(name ?? "Default");
            if (i < 0) { names.Add(name); i = names.Count - 1; }
            return i;
        }
        internal static string IDToName(int id) => id >= 0 && id < names.Count ? names[id] : "";
    }

    public class Renderer : Component
    {
        [SerializeField] int m_SortingOrder;
        [SerializeField] string m_SortingLayerName = "Default";
        [SerializeField] Material m_Material;
        [NonSerialized] bool instanced;

        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
        public string sortingLayerName { get => m_SortingLayerName; set => m_SortingLayerName = value ?? "Default"; }

        // As in Unity, the first read makes this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (!instanced || m_Material == null)
                {
                    m_Material = m_Material != null ? new Material(m_Material) : new Material((Shader)null);
                    instanced = true;
                }
                return m_Material;
            }
            set { m_Material = value; instanced = true; }
        }

        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_FlipX;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Color color { get => m_Color; set => m_Color = value; }
        public bool flipX { get => m_FlipX; set => m_FlipX = value; }

        // The sprite's bounds placed and scaled by the transform (rotation left out); empty without a sprite.
        public override Bounds bounds
        {
            get
            {
                if (m_Sprite == null) return base.bounds;
                var b = m_Sprite.bounds;
                var s = transform.lossyScale;
                return new Bounds(transform.TransformPoint(b.center), new Vector3(Mathf.Abs(b.size.x * s.x), Mathf.Abs(b.size.y * s.y), Mathf.Abs(b.size.z * s.z)));
            }
        }
    }

    public class LineRenderer : Renderer
    {
        [SerializeField] Vector3[] m_Positions = { Vector3.zero, new Vector3(0f, 0f, 1f) };

        public int positionCount
        {
            get => m_Positions.Length;
            set { var p = new Vector3[Mathf.Max(0, value)]; Array.Copy(m_Positions, p, Mathf.Min(p.Length, m_Positions.Length)); m_Positions = p; }
        }
        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
            m_Positions[index] = position;
        }
    }
}

namespace UnityEngine.Rendering
{
    public sealed class SortingGroup : Behaviour
    {
        [SerializeField] int m_SortingOrder;
        [SerializeField] string m_SortingLayerName = "Default";

        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
        public string sortingLayerName { get => m_SortingLayerName; set => m_SortingLayerName = value ?? "Default"; }
        public int sortingLayerID { get => SortingLayers.NameToID(m_SortingLayerName); set => m_SortingLayerName = SortingLayers.IDToName(value); }
    }
}
