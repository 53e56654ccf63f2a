// Stand-in for Unity's 3D physics queries (UnityEngine.PhysicsModule) as far as the game uses them:
// Ray, Physics.Raycast against the boxes of BoxColliders (their centre, size and the object's world
// position, rotation and scale), RaycastHit; Collider with enabled/isTrigger/bounds.
using System;

namespace UnityEngine
{
    public struct Ray
    {
        Vector3 dir;

        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; dir = direction.normalized; }

        public Vector3 origin { get; set; }
        public Vector3 direction { get { return dir; } set { dir = value.normalized; } }

        public Vector3 GetPoint(float distance) { return origin + dir * distance; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        public abstract Bounds bounds { get; }

        /// <summary>Distance along the unit direction to the first hit, with the surface normal there.</summary>
        internal abstract bool Intersect(Ray ray, out float distance, out Vector3 normal);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        Vector3 Axis(int i, out float half)
        {
            Vector3 local = i == 0 ? Vector3.right : i == 1 ? Vector3.up : Vector3.forward;
            Vector3 scale = transform.lossyScale;
            half = Math.Abs(Vector3.Dot(new Vector3(scale.x * size.x, scale.y * size.y, scale.z * size.z), local)) / 2f;
            return transform.rotation * local;
        }

        Vector3 WorldCenter { get { return transform.TransformPoint(center); } }

        public override Bounds bounds
        {
            get
            {
                var ext = Vector3.zero;
                for (int i = 0; i < 3; i++)
                {
                    Vector3 a = Axis(i, out float h) * h;
                    ext += new Vector3(Math.Abs(a.x), Math.Abs(a.y), Math.Abs(a.z));
                }
                return new Bounds(WorldCenter, ext * 2f);
            }
        }

        /// <summary>Slab test of the ray against the turned box.</summary>
        internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
        {
            float tMin = 0f, tMax = float.MaxValue;
            normal = Vector3.zero;
            Vector3 d = ray.origin - WorldCenter;
            for (int i = 0; i < 3; i++)
            {
                Vector3 axis = Axis(i, out float half);
                float e = Vector3.Dot(axis, d), f = Vector3.Dot(axis, ray.direction);
                if (Math.Abs(f) < 1e-8f)
                {
                    if (Math.Abs(e) > half) { distance = 0f; return false; }
                    continue;
                }
                float t1 = (-e - half) / f, t2 = (-e + half) / f;
                Vector3 n = f > 0f ? -axis : axis;
                if (t1 > t2) { float x = t1; t1 = t2; t2 = x; }
                if (t1 > tMin) { tMin = t1; normal = n; }
                if (t2 < tMax) tMax = t2;
                if (tMin > tMax) { distance = 0f; return false; }
            }
            distance = tMin;
            return true;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            float best = float.MaxValue;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || !c.gameObject.activeInHierarchy || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.Intersect(ray, out float t, out Vector3 n) && t <= maxDistance && t < best)
                {
                    best = t;
                    hitInfo = new RaycastHit { collider = c, point = ray.GetPoint(t), normal = n, distance = t };
                }
            }
            return hitInfo.collider != null;
        }
    }
}
