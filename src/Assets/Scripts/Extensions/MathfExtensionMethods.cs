using UnityEngine;

/// <summary>
/// Extension methods for the mathematical library
/// </summary>
public static class MathfExtensionMethods
{
    /// <summary>
    /// Cycles a value between min and max.
    /// </summary>
    /// <param name="value"> The value to check </param>
    /// <param name="min"> The minimum the value can reach </param>
    /// <param name="max"> The maximum the value can reach </param>
    /// <returns> The next valid value in the cycle </returns>
    public static int Repeat(this int value, int min, int max)
    {
        // Wraps by jumping to the opposite end, not by modulo. With min 0 and max 3, 4 becomes 0
        // and -1 becomes 3, but 6 also becomes 0. Only steps of one land where a true cycle would.
        if (value < min)
            value = max;
        else if (value > max)
            value = min;
        
        return value;
    }

    /// <summary> 
    /// Remaps a number from one range to another along a linear slope. 
    /// if from any value of fromLow to fromHigh, the clamped value will be returned
    /// </summary>
    public static float Remap(this float value, float fromLow, float fromHigh, float toLow, float toHigh)
    {
        return Mathf.Clamp((toLow + (value - fromLow) * (toHigh - toLow) / (fromHigh - fromLow)), toLow, toHigh);
    }

    /// <summary>
    /// The remainder of value divided by modulus, kept between 0 and modulus - 1 (also for negative values).
    /// </summary>
    public static int Mod(this int value, int modulus)
    {
        // C# % keeps the dividend's sign, so -1 % 3 is -1. Adding modulus and taking % again gives
        // 2. A modulus of 0 throws DivideByZeroException.
        return ((value % modulus) + modulus) % modulus;
    }
}
