// Stand-in for the Chui UI library: Tween (global), easing curves from 0..1 to 0..1.
using System;

public static class Tween
{
    public static float EaseInOutCubic(float t)
    {
        if (t < 0.5f) return 4f * t * t * t;
        float f = 2f * t - 2f;
        return 0.5f * f * f * f + 1f;
    }

    public static float EaseOutQuint(float t)
    {
        float f = t - 1f;
        return f * f * f * f * f + 1f;
    }
}
