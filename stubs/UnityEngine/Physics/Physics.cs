// Stand-in for Unity's 3D physics queries (UnityEngine.PhysicsModule) as far as the game uses them:
// Ray, Physics.Raycast against the boxes of BoxColliders (their centre, size and the object's world
// position, rotation and scale), RaycastHit; Collider with enabled.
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
        public float distance { get; internal set; }
    }

    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;

        /// <summary>Distance along the ray to its first hit, or null.</summary>
        internal abstract float? Intersect(Ray ray);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        /// <summary>Slab test of the ray against the turned box.</summary>
        internal override float? Intersect(Ray ray)
        {
            float tMin = 0f, tMax = float.MaxValue;
            Vector3 scale = transform.lossyScale, d = ray.origin - transform.TransformPoint(center);
            Vector3[] axes = { Vector3.right, Vector3.up, Vector3.forward };
            float[] halves = { scale.x * size.x / 2f, scale.y * size.y / 2f, scale.z * size.z / 2f };
            for (int i = 0; i < 3; i++)
            {
                Vector3 axis = transform.rotation * axes[i];
                float half = Math.Abs(halves[i]), e = Vector3.Dot(axis, d), f = Vector3.Dot(axis, ray.direction);
                if (Math.Abs(f) < 1e-8f)
                {
                    if (Math.Abs(e) > half) return null;
                    continue;
                }
                float t1 = (-e - half) / f, t2 = (-e + half) / f;
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
                if (tMin > tMax) return null;
            }
            // A ray that starts inside the box keeps tMin at 0, so it is reported as a hit at
            // distance 0 with the point at the ray's origin; Unity's Physics.Raycast does not
            // detect colliders that contain the ray's origin.
            return tMin;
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
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float? t = c.Intersect(ray);
                if (t.HasValue && t.Value <= maxDistance && t.Value < best)
                {
                    best = t.Value;
                    hitInfo = new RaycastHit { collider = c, point = ray.GetPoint(t.Value), distance = t.Value };
                }
            }
            return hitInfo.collider != null;
        }
    }
}
