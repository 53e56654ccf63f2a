using UnityEngine;

public static class FloatExtensions
{

    /// <summary>
    /// Re-maps a number from one range to another. say what? Imagine you have the number 50 which lives in the range from 0 to 100. 
    /// The map() function lets us take that number and convert it to the equivalent position in any other range, for example 0 to 1 or 1000 to 5000.
    /// If 50 represents half of the original range, the mapped value will also represent half of the second range.
    /// Example usage:
    /// float f = 50f; // 50f is in the range from 0 to 100
    /// f.Remap(0, 100, 0, 1); // to get the equivalent position in the range from 0 to 1. 50 is half of 100, similarly half of 1 is 0.5. f = 0.5f.
    /// </summary>
    public static float Remap(this float value, float from1, float to1, float from2, float to2)
    {
        // Linear mapping. For example, 75 in 0..100 maps to 1000..5000 as 0.75 × 4000 + 1000 =
        // 4000. Values outside the source range are not clamped. When from1 equals to1 this
        // divides by zero.
        return (value - from1) / (to1 - from1) * (to2 - from2) + from2;
    }

}
