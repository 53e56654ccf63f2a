using UnityEngine;
using TrueSync;

public static class TransformExtensions
{
    ///  <summary>
    ///  Converts a Vector3 to a Vector2
    ///  <para />Use like: Vector2 pos2d = new Vector3(100, 100, 0).ToVector2();
    /// </summary>
    public static Vector2 ToVector2(this Vector3 vector)
    {
        // Drops z.
        Vector2 returnVector = new Vector2(vector.x, vector.y);
        return returnVector;
    }

    ///  <summary>
    ///  Converts a Vector2 to a Vector3
    ///  <para />Use like: Vector3 pos3d = new Vector2(100, 100).ToVector3();
    /// </summary>
    public static Vector3 ToVector3(this Vector2 vector)
    {
        // z is always set to 0.
        Vector3 returnVector = new Vector3(vector.x, vector.y, 0f);
        return returnVector;
    }

    /// <summary>
    /// Converts a Vector2 to a TSVector
    /// <para />Use like: TSVector pos3d = new Vector2(100, 100).ToTSVector3();
    /// </summary>
    public static TSVector ToTSVector3(this Vector2 vector)
    {
        // Each float is converted to the fixed-point FP type, so very precise values are rounded.
        TSVector returnVector = new TSVector((FP)vector.x, (FP)vector.y, (FP)0);
        return returnVector;
    }
}
