// Stand-in for Unity's Physics2D (UnityEngine.Physics2DModule): queries over the 2D colliders'
// real shapes (see Shape2D), and the trigger/collision messages: after each fixed step
// (Engine.AfterFixedUpdate) the bodies move, then each pair of colliders that starts, keeps or
// stops touching gets OnTriggerEnter2D/Stay2D/Exit2D(Collider2D) or, when neither is a trigger,
// OnCollisionEnter2D/Stay2D/Exit2D(Collision2D), sent to each collider's object (and to its
// Rigidbody2D's object if that is another). As in Unity, a pair counts only when one side has a
// Rigidbody2D; a collision also needs a Dynamic body, and colliders on one body never meet.
// Queries hit triggers and start inside colliders, as Unity's defaults do.
// To hit-test world objects (a click or drag on the map): Physics2D.OverlapPointAll(worldPoint).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }

        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public class Collision2D
    {
        /// <summary>The other collider; otherCollider is the receiver's own.</summary>
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public Rigidbody2D rigidbody { get { return collider.attachedRigidbody; } }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
    }

    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        // ---- queries ----------------------------------------------------------------------

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit2D>();
            if (direction.sqrMagnitude == 0f) return hits.ToArray();
            Vector2 dir = direction.normalized;
            foreach (Collider2D c in Colliders(layerMask))
            {
                float? t = c.WorldShape().RayEntry(origin, dir, distance);
                if (t.HasValue) hits.Add(new RaycastHit2D { collider = c, point = origin + dir * t.Value, distance = t.Value });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            Collider2D[] all = OverlapPointAll(point, layerMask);
            return all.Length > 0 ? all[0] : null;
        }

        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            return Overlap(Shape2D.Circle(point, 0f), layerMask);
        }

        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers)
        {
            return Overlap(Shape2D.Box(point, size, angle), layerMask);
        }

        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(Shape2D.Circle(origin, radius), direction, distance, layerMask);
        }

        public static RaycastHit2D[] BoxCastAll(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(Shape2D.Box(origin, size, angle), direction, distance, layerMask);
        }

        static List<Collider2D> Colliders(int layerMask)
        {
            var list = new List<Collider2D>();
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
                if (c.InSimulation && (layerMask & (1 << c.gameObject.layer)) != 0) list.Add(c);
            return list;
        }

        static Collider2D[] Overlap(Shape2D shape, int layerMask)
        {
            var found = new List<Collider2D>();
            foreach (Collider2D c in Colliders(layerMask))
                if (shape.Overlaps(c.WorldShape())) found.Add(c);
            return found.ToArray();
        }

        /// <summary>
        /// Sweeps the shape along direction: a collider is hit when it meets the swept region; the
        /// distance is where the moving shape first touches it (found by stepping, then halving).
        /// </summary>
        static RaycastHit2D[] Cast(Shape2D shape, Vector2 direction, float distance, int layerMask)
        {
            var hits = new List<RaycastHit2D>();
            Vector2 dir = direction.sqrMagnitude > 0f ? direction.normalized : Vector2.zero;
            Vector2 size = shape.Max - shape.Min;
            float step = Math.Max(0.01f, Math.Min(size.x, size.y) / 2f);
            foreach (Collider2D c in Colliders(layerMask))
            {
                Shape2D other = c.WorldShape();
                // Beyond the collider's far side nothing more can be met.
                Vector2 otherSize = other.Max - other.Min;
                float reach = Vector2.Dot(other.Center - shape.Center, dir) + (otherSize.magnitude + size.magnitude) / 2f;
                float d = dir == Vector2.zero ? 0f : Math.Max(0f, Math.Min(distance, reach));
                if (!shape.Swept(dir * d).Overlaps(other)) continue;
                float t = 0f;
                if (!shape.Overlaps(other))
                {
                    float lo = 0f, hi = d;
                    int n = Math.Min(1000, (int)Math.Ceiling(d / step));
                    for (int i = 1; i <= n; i++)
                    {
                        float ti = d * i / n;
                        if (shape.Moved(dir * ti).Overlaps(other)) { hi = ti; break; }
                        lo = ti;
                    }
                    for (int i = 0; i < 20; i++)
                    {
                        float mid = (lo + hi) / 2f;
                        if (shape.Moved(dir * mid).Overlaps(other)) hi = mid; else lo = mid;
                    }
                    t = hi;
                }
                Vector2 center = shape.Center + dir * t;
                hits.Add(new RaycastHit2D { collider = c, point = other.ClosestPoint(center), distance = t });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        // ---- fixed step: bodies and contacts -----------------------------------------------

        sealed class PairComparer : IEqualityComparer<KeyValuePair<Collider2D, Collider2D>>
        {
            public bool Equals(KeyValuePair<Collider2D, Collider2D> a, KeyValuePair<Collider2D, Collider2D> b)
            {
                return ReferenceEquals(a.Key, b.Key) && ReferenceEquals(a.Value, b.Value);
            }
            public int GetHashCode(KeyValuePair<Collider2D, Collider2D> p)
            {
                return RuntimeHelpers.GetHashCode(p.Key) * 31 + RuntimeHelpers.GetHashCode(p.Value);
            }
        }

        /// <summary>Pairs touching after the last step, and whether each is a trigger pair.</summary>
        static Dictionary<KeyValuePair<Collider2D, Collider2D>, bool> touching =
            new Dictionary<KeyValuePair<Collider2D, Collider2D>, bool>(new PairComparer());
        static bool hooked;

        internal static void Hook()
        {
            if (hooked) return;
            hooked = true;
            Engine.AfterFixedUpdate += Simulate;
            Engine.OnReset += () => touching.Clear();
        }

        static void Simulate()
        {
            foreach (Rigidbody2D rb in Object.FindObjectsOfType<Rigidbody2D>())
                if (rb.gameObject.activeInHierarchy) rb.Step(Engine.FixedStep);

            var live = new List<Collider2D>();
            var shapes = new List<Shape2D>();
            var bodies = new List<Rigidbody2D>();
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
            {
                if (!c.InSimulation) continue;
                live.Add(c);
                shapes.Add(c.WorldShape());
                bodies.Add(c.attachedRigidbody);
            }

            // Sweep along x: only colliders whose x ranges overlap are tested as a pair.
            var order = new int[live.Count];
            for (int i = 0; i < order.Length; i++) order[i] = i;
            Array.Sort(order, (p, q) => shapes[p].Min.x.CompareTo(shapes[q].Min.x));
            var now = new Dictionary<KeyValuePair<Collider2D, Collider2D>, bool>(new PairComparer());
            for (int oi = 0; oi < order.Length; oi++)
            {
                int i = order[oi];
                for (int oj = oi + 1; oj < order.Length && shapes[order[oj]].Min.x <= shapes[i].Max.x; oj++)
                {
                    int j = order[oj];
                    Rigidbody2D a = bodies[i], b = bodies[j];
                    if (ReferenceEquals(a, b)) continue;
                    bool trigger = live[i].isTrigger || live[j].isTrigger;
                    if (!trigger && !IsDynamic(a) && !IsDynamic(b)) continue;
                    if (shapes[i].Overlaps(shapes[j])) now[Pair(live[i], live[j])] = trigger;
                }
            }

            var old = touching;
            touching = now;
            foreach (var pair in now)
                Notify(pair.Key.Key, pair.Key.Value, pair.Value, old.ContainsKey(pair.Key) ? "Stay" : "Enter");
            foreach (var pair in old)
                if (!now.ContainsKey(pair.Key)) Notify(pair.Key.Key, pair.Key.Value, pair.Value, "Exit");
        }

        /// <summary>The pair in a fixed order, so that either way round it is the same key.</summary>
        static KeyValuePair<Collider2D, Collider2D> Pair(Collider2D a, Collider2D b)
        {
            return a.GetInstanceID() < b.GetInstanceID() ? new KeyValuePair<Collider2D, Collider2D>(a, b) : new KeyValuePair<Collider2D, Collider2D>(b, a);
        }

        static bool IsDynamic(Rigidbody2D rb) { return rb != null && rb.bodyType == RigidbodyType2D.Dynamic; }

        static readonly string[] messages =
        {
            "OnTriggerEnter2D", "OnTriggerStay2D", "OnTriggerExit2D",
            "OnCollisionEnter2D", "OnCollisionStay2D", "OnCollisionExit2D"
        };

        /// <summary>Per component type, a bit for each message it has a method for (looked up once).</summary>
        static readonly Dictionary<Type, int> receivers = new Dictionary<Type, int>();

        static void Notify(Collider2D a, Collider2D b, bool trigger, string phase)
        {
            int message = (trigger ? 0 : 3) + (phase == "Enter" ? 0 : phase == "Stay" ? 1 : 2);
            Send(a, b, trigger, message);
            Send(b, a, trigger, message);
        }

        static void Send(Collider2D self, Collider2D other, bool trigger, int message)
        {
            // A destroyed side gets nothing, and is not handed on either.
            if (self == null || other == null) return;
            object arg = null;
            GameObject own = self.gameObject;
            Rigidbody2D rb = self.attachedRigidbody;
            GameObject body = rb != null && rb.gameObject != own ? rb.gameObject : null;
            foreach (GameObject target in new[] { own, body })
            {
                if (target == null || !Receives(target, message)) continue;
                arg = arg ?? (trigger ? (object)other : new Collision2D { collider = other, otherCollider = self });
                target.SendMessage(messages[message], arg, SendMessageOptions.DontRequireReceiver);
            }
        }

        static bool Receives(GameObject go, int message)
        {
            foreach (Component c in go.components)
            {
                Type type = c.GetType();
                if (!receivers.TryGetValue(type, out int mask))
                {
                    for (int i = 0; i < messages.Length; i++)
                        if (Engine.FindMethod(type, messages[i]) != null) mask |= 1 << i;
                    receivers[type] = mask;
                }
                if ((mask & (1 << message)) != 0) return true;
            }
            return false;
        }
    }
}
