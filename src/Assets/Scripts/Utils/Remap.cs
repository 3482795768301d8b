using UnityEngine;

public static class ExtensionMethods
{
    /// <summary>
    /// Remap from one value to another
    /// </summary>
    /// <param name="value">Value to remaps</param>
    /// <param name="from1">Smallest possible value let value to be</param>
    /// <param name="to1">Largest possible value let value to be</param>
    /// <param name="from2">The smallest value that the result value could be</param>
    /// <param name="to2">The largest value that the result value could be</param>
    public static float Remap(this float value, float from1, float to1, float from2, float to2)
    {
        return (value - from1) / (to1 - from1) * (to2 - from2) + from2;
    }
}
