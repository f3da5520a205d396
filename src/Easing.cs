using System;

/// <summary>
/// Robert Penner's easing equations: t is the time, b the start value, c the change and d the
/// duration.
/// </summary>
public static class Easing
{
    public static double CubicEaseIn(double t, double b, double c, double d)
    {
        return c * (t /= d) * t * t + b;
    }

    public static double SineEaseInOut(double t, double b, double c, double d)
    {
        return -c / 2 * (Math.Cos(Math.PI * t / d) - 1) + b;
    }
}
