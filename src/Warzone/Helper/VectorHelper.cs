using UnityEngine;

namespace Warzone.Helper
{
    public class VectorHelper
    {
        /// <summary>
        /// clockwise signed angle between two vectors
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        public static float SignedAngleBetween(Vector3 from, Vector3 to)
        {
            float angle = Vector3.Angle(from, to);

            Vector3 cross = Vector3.Cross(from, to).normalized;

            float diff = angle != 0f && cross.z == 0f ? 1f : -cross.z;

            return angle * diff;
        }

        public static float Vec2SignedAngleBetween(Vector2 from, Vector2 to)
        {
            float angle = Vector2.Angle(from, to);

            // The Vector2 values widen to Vector3 with z 0, so the cross product lies along z
            // only.
            Vector3 cross = Vector3.Cross(from, to).normalized;

            float diff = angle != 0f && cross.z == 0f ? 1f : -cross.z;

            return angle * diff;
        }

        /// <summary>
        /// Projects toProject onto projectedOnto and gets new length
        /// </summary>
        /// <param name="toProject"></param>
        /// <param name="projectedOnto"></param>
        /// <returns></returns>
        public static Vector3 ProjectOnto(Vector3 toProject, Vector3 projectedOnto)
        {
            // Same result as the dot product with the unit direction. A length of 10 at 60° gives
            // 5 along projectedOnto. When projectedOnto is zero, the result is the zero vector.
            float projectedLength = toProject.magnitude * Mathf.Cos(Vector3.Angle(toProject, projectedOnto) * Mathf.Deg2Rad);
            return projectedLength * projectedOnto.normalized;

        }
    }
}
