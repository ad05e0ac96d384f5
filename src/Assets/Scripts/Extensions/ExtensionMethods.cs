using UnityEngine;

public static class ExtensionMethods
{
    /// <summary> 
    /// Remaps a number from one range to another along a linear slope. 
    /// if from any value of fromLow to fromHigh, the clamped value will be returned
    /// </summary>
    public static float Remap(this float value, float fromLow, float fromHigh, float toLow, float toHigh)
    {
        // Example: 5 mapped from 0..10 to 0..100 gives 50, and 15 clamps to 100.
        return Mathf.Clamp((toLow + (value - fromLow) * (toHigh - toLow) / (fromHigh - fromLow)), toLow, toHigh);
    }
}
