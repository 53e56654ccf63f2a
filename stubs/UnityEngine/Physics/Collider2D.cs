// Stand-in for Unity's 2D colliders and Rigidbody2D (UnityEngine.Physics2DModule): each collider
// keeps its real shape (offset, size, radius, points) in the object's world position, rotation
// and scale; Rigidbody2D moves by its velocity, forces and drag in each fixed step (no gravity,
// no pushing apart: touching colliders only raise the trigger/collision messages, see Physics2D).
using System;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

    [Flags]
    public enum RigidbodyConstraints2D
    {
        None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4,
        FreezePosition = 3, FreezeAll = 7
    }

    public abstract class Collider2D : Behaviour
    {
        /// <summary>2D physics ignores depth: bounds span this far along z.</summary>
        const float DepthSpan = 1e6f;

        protected Collider2D() { Physics2D.Hook(); }

        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        /// <summary>The Rigidbody2D on this object or the nearest parent that has one.</summary>
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parentTransform)
                    foreach (Component c in t.gameObject.components)
                        if (c is Rigidbody2D rb && !c.destroyed) return rb;
                return null;
            }
        }

        /// <summary>As in Unity, empty while the collider is out of the simulation (disabled, say).</summary>
        public Bounds bounds
        {
            get
            {
                if (!InSimulation) return new Bounds();
                Shape2D s = WorldShape();
                Vector2 c = s.Center, size = s.Max - s.Min;
                return new Bounds(new Vector3(c.x, c.y, transform.position.z), new Vector3(size.x, size.y, DepthSpan));
            }
        }

        public bool OverlapPoint(Vector2 point) { return InSimulation && WorldShape().Contains(point); }

        /// <summary>The shape in local coordinates (before offset), turned into world space by WorldShape.</summary>
        internal abstract Shape2D WorldShape();

        /// <summary>Whether physics sees this collider: enabled and its object active.</summary>
        internal bool InSimulation { get { return this != null && enabled && gameObject.activeInHierarchy; } }

        internal Vector2 WorldPoint(Vector2 local)
        {
            Vector3 p = transform.TransformPoint(new Vector3(local.x, local.y, 0f));
            return new Vector2(p.x, p.y);
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override Shape2D WorldShape()
        {
            Vector3 s = transform.lossyScale;
            return Shape2D.Circle(WorldPoint(offset), radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)));
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);

        internal override Shape2D WorldShape()
        {
            Vector2 h = size * 0.5f, o = offset;
            return new Shape2D(new[] {
                WorldPoint(o + new Vector2(-h.x, -h.y)), WorldPoint(o + new Vector2(h.x, -h.y)),
                WorldPoint(o + new Vector2(h.x, h.y)), WorldPoint(o + new Vector2(-h.x, h.y)) }, 0f);
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        /// <summary>Unity's default polygon is a pentagon of radius 0.5.</summary>
        public Vector2[] points { get; set; } =
        {
            new Vector2(0f, 0.5f), new Vector2(-0.4755f, 0.1545f), new Vector2(-0.2939f, -0.4045f),
            new Vector2(0.2939f, -0.4045f), new Vector2(0.4755f, 0.1545f)
        };

        internal override Shape2D WorldShape()
        {
            var pts = new Vector2[points.Length];
            for (int i = 0; i < pts.Length; i++) pts[i] = WorldPoint(points[i] + offset);
            return new Shape2D(pts, 0f);
        }
    }

    public class Rigidbody2D : Component
    {
        Vector2 force;

        public Vector2 velocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public RigidbodyType2D bodyType { get; set; }
        public RigidbodyConstraints2D constraints { get; set; }

        public Vector2 position
        {
            get { Vector3 p = transform.position; return new Vector2(p.x, p.y); }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        public Rigidbody2D() { Physics2D.Hook(); }

        public void AddForce(Vector2 force) { this.force += force; }

        /// <summary>One fixed step: forces and drag change the velocity, the velocity moves the body.</summary>
        internal void Step(float dt)
        {
            if (bodyType == RigidbodyType2D.Static) { force = Vector2.zero; return; }
            Vector2 v = velocity;
            if (bodyType == RigidbodyType2D.Dynamic)
            {
                v += force * (dt / (mass > 0f ? mass : 1f));
                v *= 1f / (1f + dt * drag);
            }
            force = Vector2.zero;
            if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0) v.x = 0f;
            if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0) v.y = 0f;
            velocity = v;
            if (v.x != 0f || v.y != 0f) position += v * dt;
        }
    }
}
