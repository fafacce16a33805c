using System;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
public struct Range
{
    public float Min;
    public float Max;

    public float GetRangeValue(float ratio)
    {
        // Ratio is clamped to 0..1, so the result stays between Min and Max. Example: Min 2, Max
        // 6, ratio 0.25 gives 3. If Max is below Min, the value moves downward as ratio grows.
        return ratio <= 0 ? Min : ratio >= 1 ? Max : Min + (Max - Min)*Mathf.Max(0, Mathf.Min(1, ratio));
    }

    /// <summary>
    /// From low to high, 0 to 1
    /// </summary>
    /// <param name="value">Value to convert 0 to 1</param>
    public float Convert01(float value)
    {
        // Inverse of GetRangeValue: Min 2, Max 6, value 3 gives 0.25. When Min equals Max, every
        // value hits one of the first two branches, so Size is never used as a zero divisor.
        return value <= Min ? 0 : value >= Max ? 1 : (value - Min)/Size;
    }

    /// <summary>
    /// From low to high minus one
    /// </summary>
    /// <param name="value">Value to convert -1 to 1</param>
    public float ConvertMinus1(float value)
    {
        // Offsets from Center, so Min maps to -1 and Max to 1. Example: Min 2, Max 6, value 5
        // gives (5 - 4) / 2 = 0.5.
        return value <= Min ? -1 : value >= Max ? 1 : (value - Center)/SizeHalf;
    }

    /// <summary>
    /// From low to high minus one and high
    /// </summary>
    /// <param name="value">Value to convert -1 to 1</param>
    public float ConvertSymMinus1(float value)
    {
        // Divides value by SizeHalf without subtracting Center, so it agrees with ConvertMinus1
        // only for ranges centered on zero. Example: Min -4, Max 4, value 2 gives 0.5.
        return value <= Min ? -1 : value >= Max ? 1 : value*2/Size;
    }

    /// <summary>
    /// Gets if this instances value is inside range INCLUSIVE (most safe)
    /// </summary>
    /// <param name="value">The value to check</param>
    public bool InsideIncl(float value)
    {
        return Min <= value && Max >= value;
    }

    /// <summary>
    /// Gets if this instances value is inside range EXCLUSIVE
    /// </summary>
    /// <param name="value">The value to check</param>
    public bool InsideExcl(float value)
    {
        return Min < value && Max > value;
    }

    public float Size
    {
        get { return Max - Min; }
    }
    
    public float SizeHalf
    {
        get { return Size*0.5f; }
    }

    public float Center
    {
        get { return SizeHalf + Min; }
    }
}
