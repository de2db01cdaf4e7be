using System;

/// <summary>
/// Keeps accumulated logic time to a fixed precision, so every device sums the same values.
/// </summary>
public static class FloatUtils
{
    private const double Scale = 10000.0;

    public static float Round(float value)
    {
        return (float)(Math.Round(value * Scale, MidpointRounding.AwayFromZero) / Scale);
    }
}
