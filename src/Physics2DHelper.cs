/*
 * Tests whether a 2D ray from one point to another crosses any collider on a given layer, ignoring
 * the z difference between the points.
 */
using UnityEngine;

public static class Physics2DHelper
{
    public static bool RaycastHitsColliderWithLayer(Vector3 start, Vector3 end, string layername)
    {
        // An unknown layer name gives -1, which matches no GameObject layer, so the check returns
        // false.
        int LayerIndex = LayerMask.NameToLayer(layername);
        return RaycastHitsColliderWithLayer(start, end, LayerIndex);
    }

    public static bool RaycastHitsColliderWithLayer(Vector3 start, Vector3 end, int layerIndex)
    {
        RaycastHit2D[] hitInfo;

        Vector2 difference = end - start;
        hitInfo = UnityEngine.Physics2D.RaycastAll(
            start.ToVector2(),
            difference.normalized,
            difference.magnitude);
        Debug.DrawLine(start, start + difference.normalized.ToVector3() * difference.magnitude);

        foreach (var hit in hitInfo)
        {
            if (hit.collider.gameObject.layer == layerIndex)
            {
                return true;
            }
        }

        return false;
    }
}
