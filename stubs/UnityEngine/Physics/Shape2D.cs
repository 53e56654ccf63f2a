// Stand-in for the geometry inside Unity's 2D physics engine (Box2D): world-space shapes of the
// 2D colliders and the exact tests that Physics2D queries and the trigger/collision detection run on.
// A shape is a point set (1 point, a segment or a polygon outline) grown by a radius:
// a circle is one point with a radius, a box or polygon its corners with radius 0.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal sealed class Shape2D
    {
        public readonly Vector2[] Points;
        public readonly float Radius;
        public readonly Vector2 Min, Max;

        public Shape2D(Vector2[] points, float radius)
        {
            Points = points;
            Radius = radius;
            Min = new Vector2(float.MaxValue, float.MaxValue);
            Max = new Vector2(float.MinValue, float.MinValue);
            foreach (var p in points)
            {
                Min = new Vector2(Math.Min(Min.x, p.x - radius), Math.Min(Min.y, p.y - radius));
                Max = new Vector2(Math.Max(Max.x, p.x + radius), Math.Max(Max.y, p.y + radius));
            }
        }

        public static Shape2D Circle(Vector2 center, float radius) { return new Shape2D(new[] { center }, radius); }

        /// <summary>A box of the given size centred on center, turned by angle degrees.</summary>
        public static Shape2D Box(Vector2 center, Vector2 size, float angle)
        {
            Vector2 ax = Rotate(new Vector2(size.x / 2f, 0f), angle), ay = Rotate(new Vector2(0f, size.y / 2f), angle);
            return new Shape2D(new[] { center - ax - ay, center + ax - ay, center + ax + ay, center - ax + ay }, 0f);
        }

        public Shape2D Moved(Vector2 by)
        {
            var pts = new Vector2[Points.Length];
            for (int i = 0; i < pts.Length; i++) pts[i] = Points[i] + by;
            return new Shape2D(pts, Radius);
        }

        /// <summary>The region this shape covers while moving by `by`: the hull of its start and end.</summary>
        public Shape2D Swept(Vector2 by)
        {
            var all = new List<Vector2>(Points);
            foreach (var p in Points) all.Add(p + by);
            return new Shape2D(ConvexHull(all), Radius);
        }

        public Vector2 Center { get { return (Min + Max) * 0.5f; } }

        public bool BoundsOverlap(Shape2D o)
        {
            return Min.x <= o.Max.x && o.Min.x <= Max.x && Min.y <= o.Max.y && o.Min.y <= Max.y;
        }

        public bool Overlaps(Shape2D o)
        {
            return BoundsOverlap(o) && Distance(Points, o.Points) <= Radius + o.Radius + 1e-5f;
        }

        public bool Contains(Vector2 p) { return Overlaps(new Shape2D(new[] { p }, 0f)); }

        /// <summary>
        /// The distance along dir (unit) at which a ray from origin first meets this shape, 0 when
        /// it starts inside; null when it misses within maxDistance.
        /// </summary>
        public float? RayEntry(Vector2 origin, Vector2 dir, float maxDistance)
        {
            // A ray that starts inside the shape always hits at distance 0 here, with no way to
            // turn it off; in Unity this is the default, but setting
            // Physics2D.queriesStartInColliders to false makes such colliders be skipped.
            if (Contains(origin)) return 0f;
            float best = float.MaxValue;
            if (Points.Length == 1)
            {
                Vector2 m = origin - Points[0];
                float b = Vector2.Dot(m, dir), c = Vector2.Dot(m, m) - Radius * Radius;
                float disc = b * b - c;
                if (disc >= 0f) { float t = -b - (float)Math.Sqrt(disc); if (t >= 0f) best = t; }
            }
            else
            {
                for (int i = 0; i < Points.Length; i++)
                {
                    float? t = RaySegment(origin, dir, Points[i], Points[(i + 1) % Points.Length]);
                    if (t.HasValue && t.Value < best) best = t.Value;
                }
            }
            if (best == float.MaxValue || best > maxDistance) return null;
            return best;
        }

        public Vector2 ClosestPoint(Vector2 p)
        {
            if (Contains(p) && Radius == 0f) return p;
            Vector2 best = Points[0];
            float bestD = float.MaxValue;
            int n = Points.Length == 2 ? 1 : Points.Length;
            for (int i = 0; i < n; i++)
            {
                Vector2 c = ClosestOnSegment(p, Points[i], Points[(i + 1) % Points.Length]);
                float d = (c - p).sqrMagnitude;
                if (d < bestD) { bestD = d; best = c; }
            }
            Vector2 off = p - best;
            if (Radius > 0f && off.sqrMagnitude > 0f) best += off.normalized * Math.Min(Radius, off.magnitude);
            return best;
        }

        public static Vector2 Rotate(Vector2 v, float degrees)
        {
            double r = degrees * Math.PI / 180.0;
            float c = (float)Math.Cos(r), s = (float)Math.Sin(r);
            return new Vector2(v.x * c - v.y * s, v.x * s + v.y * c);
        }

        // ---- point sets -------------------------------------------------------------------

        static bool InsidePolygon(Vector2[] poly, Vector2 p)
        {
            if (poly.Length < 3) return false;
            bool inside = false;
            for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
            {
                if ((poly[i].y > p.y) != (poly[j].y > p.y) &&
                    p.x < (poly[j].x - poly[i].x) * (p.y - poly[i].y) / (poly[j].y - poly[i].y) + poly[i].x)
                    inside = !inside;
            }
            return inside;
        }

        /// <summary>Distance between two filled point sets (0 when they touch or one holds the other).</summary>
        static float Distance(Vector2[] a, Vector2[] b)
        {
            if (InsidePolygon(a, b[0]) || InsidePolygon(b, a[0])) return 0f;
            float best = float.MaxValue;
            int na = a.Length == 2 ? 1 : a.Length, nb = b.Length == 2 ? 1 : b.Length;
            for (int i = 0; i < na; i++)
                for (int j = 0; j < nb; j++)
                {
                    float d = SegmentDistance(a[i], a[(i + 1) % a.Length], b[j], b[(j + 1) % b.Length]);
                    if (d < best) best = d;
                    if (best == 0f) return 0f;
                }
            return best;
        }

        static float Cross(Vector2 a, Vector2 b) { return a.x * b.y - a.y * b.x; }

        static float SegmentDistance(Vector2 p1, Vector2 p2, Vector2 q1, Vector2 q2)
        {
            Vector2 r = p2 - p1, s = q2 - q1;
            float denom = Cross(r, s);
            if (denom != 0f)
            {
                float t = Cross(q1 - p1, s) / denom, u = Cross(q1 - p1, r) / denom;
                if (t >= 0f && t <= 1f && u >= 0f && u <= 1f) return 0f;
            }
            return Math.Min(Math.Min((ClosestOnSegment(p1, q1, q2) - p1).magnitude, (ClosestOnSegment(p2, q1, q2) - p2).magnitude),
                            Math.Min((ClosestOnSegment(q1, p1, p2) - q1).magnitude, (ClosestOnSegment(q2, p1, p2) - q2).magnitude));
        }

        static Vector2 ClosestOnSegment(Vector2 p, Vector2 a, Vector2 b)
        {
            Vector2 ab = b - a;
            float len = ab.sqrMagnitude;
            if (len == 0f) return a;
            float t = Math.Max(0f, Math.Min(1f, Vector2.Dot(p - a, ab) / len));
            return a + ab * t;
        }

        static float? RaySegment(Vector2 o, Vector2 d, Vector2 a, Vector2 b)
        {
            Vector2 s = b - a;
            float denom = Cross(d, s);
            if (denom == 0f) return null;
            float t = Cross(a - o, s) / denom, u = Cross(a - o, d) / denom;
            if (t >= 0f && u >= 0f && u <= 1f) return t;
            return null;
        }

        static Vector2[] ConvexHull(List<Vector2> pts)
        {
            if (pts.Count < 3) return pts.ToArray();
            pts.Sort((p, q) => p.x != q.x ? p.x.CompareTo(q.x) : p.y.CompareTo(q.y));
            var hull = new Vector2[pts.Count * 2];
            int k = 0;
            for (int i = 0; i < pts.Count; i++)
            {
                while (k >= 2 && Cross(hull[k - 1] - hull[k - 2], pts[i] - hull[k - 2]) <= 0f) k--;
                hull[k++] = pts[i];
            }
            for (int i = pts.Count - 2, lower = k + 1; i >= 0; i--)
            {
                while (k >= lower && Cross(hull[k - 1] - hull[k - 2], pts[i] - hull[k - 2]) <= 0f) k--;
                hull[k++] = pts[i];
            }
            Array.Resize(ref hull, Math.Max(1, k - 1));
            return hull;
        }
    }
}
