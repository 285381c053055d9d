// Stand-in for UnityEngine.Collider2D, CircleCollider2D and BoxCollider2D (headless engine stand-in): shapes
// axis-aligned in world space, placed at transform.TransformPoint(offset) and scaled by the lossy scale,
// with the geometry Physics2D's queries use.
using System;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        [SerializeField] bool m_IsTrigger;
        [SerializeField] Vector2 m_Offset;

        // Gap within which a cast's start counts as touching rather than overlapping.
        const float Tolerance = 1e-4f;

        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }

        public bool OverlapPoint(Vector2 point) => (ClosestPoint(point) - point).sqrMagnitude <= 1e-12f;

        internal Vector2 WorldCenter => transform.TransformPoint(m_Offset);
        internal float Depth => transform.position.z;

        // The point of the shape nearest p (p itself when p is inside).
        internal abstract Vector2 ClosestPoint(Vector2 p);
        // First time t >= 0 at which o + t*d enters the shape grown by r; the origin is known to be outside it.
        internal abstract bool Entry(Vector2 o, Vector2 d, float r, out float t);

        // A circle of radius r swept from o along the unit direction d for at most maxDistance.
        internal bool Cast(Vector2 o, float r, Vector2 d, float maxDistance, out RaycastHit2D hit)
        {
            hit = default;
            Vector2 q = ClosestPoint(o);
            float gap = (o - q).magnitude;
            if (gap < r - Tolerance)
            {
                // Starts inside: Unity reports it at distance 0 with the normal facing back along the cast.
                hit = new RaycastHit2D(this, Vector2.zero - d, o, 0f);
                return true;
            }
            if (gap <= r + Tolerance)
            {
                // Starts touching: a hit only when moving into the shape.
                if (gap < 1e-9f) return false;
                Vector2 n = (o - q) / gap;
                if (Vector2.Dot(d, n) >= 0f) return false;
                hit = new RaycastHit2D(this, n, o, 0f);
                return true;
            }
            if (!Entry(o, d, r, out float t) || t > maxDistance) return false;
            Vector2 centroid = o + d * t;
            Vector2 point = ClosestPoint(centroid);
            Vector2 normal = centroid - point;
            normal = normal.sqrMagnitude > 1e-12f ? normal.normalized : -d;
            hit = new RaycastHit2D(this, normal, centroid, t);
            return true;
        }

        // Entry time of a ray into a circle (centre c, radius s), the origin being outside.
        internal static bool CircleEntry(Vector2 o, Vector2 d, Vector2 c, float s, out float t)
        {
            t = 0f;
            Vector2 m = o - c;
            double b = Vector2.Dot(m, d), cc = (double)Vector2.Dot(m, m) - (double)s * s;
            if (b >= 0 || d.sqrMagnitude == 0f) return false;
            double disc = b * b - cc * d.sqrMagnitude;
            if (disc < 0) return false;
            t = (float)Math.Max(0, (-b - Math.Sqrt(disc)) / d.sqrMagnitude);
            return true;
        }

        // Entry time of a ray into an axis-aligned box, by slabs.
        internal static bool BoxEntry(Vector2 o, Vector2 d, Vector2 lo, Vector2 hi, out float t)
        {
            double tMin = double.NegativeInfinity, tMax = double.PositiveInfinity;
            t = 0f;
            for (int i = 0; i < 2; i++)
            {
                double oi = o[i], di = d[i];
                if (Math.Abs(di) < 1e-12)
                {
                    if (oi < lo[i] || oi > hi[i]) return false;
                    continue;
                }
                double t1 = (lo[i] - oi) / di, t2 = (hi[i] - oi) / di;
                if (t1 > t2) (t1, t2) = (t2, t1);
                tMin = Math.Max(tMin, t1);
                tMax = Math.Min(tMax, t2);
                if (tMin > tMax || tMax < 0) return false;
            }
            t = (float)Math.Max(0, tMin);
            return true;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        [SerializeField] float m_Radius = 0.5f;

        public float radius { get => m_Radius; set => m_Radius = value; }

        internal float WorldRadius
        {
            get { var s = transform.lossyScale; return m_Radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); }
        }

        internal override Vector2 ClosestPoint(Vector2 p)
        {
            Vector2 c = WorldCenter, v = p - c;
            float r = WorldRadius, len = v.magnitude;
            return len <= r ? p : c + v * (r / len);
        }

        internal override bool Entry(Vector2 o, Vector2 d, float r, out float t) => CircleEntry(o, d, WorldCenter, WorldRadius + r, out t);
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = Vector2.one;

        public Vector2 size { get => m_Size; set => m_Size = value; }

        internal Vector2 HalfExtents
        {
            get { var s = transform.lossyScale; return new Vector2(Mathf.Abs(m_Size.x * s.x), Mathf.Abs(m_Size.y * s.y)) * 0.5f; }
        }

        internal override Vector2 ClosestPoint(Vector2 p)
        {
            Vector2 c = WorldCenter, h = HalfExtents;
            return new Vector2(Mathf.Clamp(p.x, c.x - h.x, c.x + h.x), Mathf.Clamp(p.y, c.y - h.y, c.y + h.y));
        }

        // The box grown by r is the union of the box widened by r, the box heightened by r and four corner circles.
        internal override bool Entry(Vector2 o, Vector2 d, float r, out float t)
        {
            Vector2 c = WorldCenter, h = HalfExtents, lo = c - h, hi = c + h;
            float best = float.PositiveInfinity;
            void Take(bool ok, float candidate) { if (ok && candidate < best) best = candidate; }
            Take(BoxEntry(o, d, new Vector2(lo.x - r, lo.y), new Vector2(hi.x + r, hi.y), out float a), a);
            Take(BoxEntry(o, d, new Vector2(lo.x, lo.y - r), new Vector2(hi.x, hi.y + r), out float b), b);
            Take(CircleEntry(o, d, lo, r, out float c0), c0);
            Take(CircleEntry(o, d, hi, r, out float c1), c1);
            Take(CircleEntry(o, d, new Vector2(lo.x, hi.y), r, out float c2), c2);
            Take(CircleEntry(o, d, new Vector2(hi.x, lo.y), r, out float c3), c3);
            t = best;
            return !float.IsPositiveInfinity(best);
        }
    }
}
