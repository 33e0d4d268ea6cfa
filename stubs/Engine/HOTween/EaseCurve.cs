// Part of the HOTween stand-in: the ease curves of EaseType (the usual Penner equations).
using System;

namespace Holoville.HOTween.Core.Easing
{
    /// <summary>
    /// Maps t, a tween's elapsed share from 0 to 1, to its eased share with a switch of closed-form
    /// curves, one case per named EaseType; a value outside the named ones falls to the default and
    /// returns t unchanged, as Linear does.
    /// </summary>
    internal static class EaseCurve
    {
        private const float BackOvershoot = 1.70158f;

        // The eased share (0 at t = 0, 1 at t = 1; Back curves overshoot) of t in 0..1.
        internal static float Evaluate(EaseType ease, float t)
        {
            switch (ease)
            {
                case EaseType.Linear:
                    return t;
                case EaseType.EaseInQuad:
                    return t * t;
                case EaseType.EaseOutQuad:
                    return -t * (t - 2f);
                case EaseType.EaseInCubic:
                    return t * t * t;
                case EaseType.EaseOutCubic:
                    t -= 1f;
                    return t * t * t + 1f;
                case EaseType.EaseInOutCubic:
                    t *= 2f;
                    if (t < 1f)
                    {
                        return 0.5f * t * t * t;
                    }
                    t -= 2f;
                    return 0.5f * (t * t * t + 2f);
                case EaseType.EaseInQuint:
                    return t * t * t * t * t;
                case EaseType.EaseInBack:
                    return t * t * ((BackOvershoot + 1f) * t - BackOvershoot);
                case EaseType.EaseOutBack:
                    t -= 1f;
                    return t * t * ((BackOvershoot + 1f) * t + BackOvershoot) + 1f;
                case EaseType.EaseInOutBack:
                {
                    float s = BackOvershoot * 1.525f;
                    t *= 2f;
                    if (t < 1f)
                    {
                        return 0.5f * (t * t * ((s + 1f) * t - s));
                    }
                    t -= 2f;
                    return 0.5f * (t * t * ((s + 1f) * t + s) + 2f);
                }
                case EaseType.EaseInCirc:
                    return 1f - (float)Math.Sqrt(Math.Max(0f, 1f - t * t));
                case EaseType.EaseOutCirc:
                    t -= 1f;
                    return (float)Math.Sqrt(Math.Max(0f, 1f - t * t));
                case EaseType.EaseOutBounce:
                    if (t < 1f / 2.75f)
                    {
                        return 7.5625f * t * t;
                    }
                    if (t < 2f / 2.75f)
                    {
                        t -= 1.5f / 2.75f;
                        return 7.5625f * t * t + 0.75f;
                    }
                    if (t < 2.5f / 2.75f)
                    {
                        t -= 2.25f / 2.75f;
                        return 7.5625f * t * t + 0.9375f;
                    }
                    t -= 2.625f / 2.75f;
                    return 7.5625f * t * t + 0.984375f;
                case EaseType.EaseInOutExpo:
                    if (t <= 0f)
                    {
                        return 0f;
                    }
                    if (t >= 1f)
                    {
                        return 1f;
                    }
                    t *= 2f;
                    if (t < 1f)
                    {
                        return 0.5f * (float)Math.Pow(2, 10f * (t - 1f));
                    }
                    return 0.5f * (2f - (float)Math.Pow(2, -10f * (t - 1f)));
                default:
                    return t;
            }
        }
    }
}
