// Stand-in for UnityEngine.Physics2D and RaycastHit2D (headless engine stand-in): CircleCast and OverlapPoint(All)
// as real geometry against the enabled 2D colliders of active objects, filtered by layer mask, triggers included.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct RaycastHit2D
    {
        Vector2 m_Centroid, m_Normal;
        float m_Distance;
        Collider2D m_Collider;

        internal RaycastHit2D(Collider2D collider, Vector2 normal, Vector2 centroid, float distance)
        {
            m_Collider = collider; m_Normal = normal; m_Centroid = centroid; m_Distance = distance;
        }

        public Collider2D collider => m_Collider;
        public Vector2 normal => m_Normal;
        public Vector2 centroid => m_Centroid;
        public float distance => m_Distance;
    }

    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        // Enabled colliders of active, live objects on a layer in the mask, in creation order.
        static IEnumerable<Collider2D> Colliders(int layerMask)
        {
            foreach (Collider2D c in Object.FindObjectsOfType(typeof(Collider2D)))
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0) yield return c;
        }

        /// <summary>The first collider met by a circle swept from origin along direction; no hit is a result whose collider is null.</summary>
        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            Vector2 d = direction.normalized;
            RaycastHit2D best = default;
            foreach (var c in Colliders(layerMask))
                if (c.Cast(origin, radius, d, distance, out var hit) && (best.collider == null || hit.distance < best.distance)) best = hit;
            return best;
        }

        /// <summary>The collider with the lowest z that contains the point, or null.</summary>
        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers) => OverlapPointAll(point, layerMask).FirstOrDefault();

        /// <summary>Every collider that contains the point, in order of increasing z.</summary>
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers)
            => Colliders(layerMask).Where(c => c.OverlapPoint(point)).OrderBy(c => c.Depth).ToArray();
    }
}
