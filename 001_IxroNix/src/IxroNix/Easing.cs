/*
 * Turns a progress value into eased progress. Ease picks the curve with a switch on Mode: some
 * curves are computed inline, and the rest go through the helpers In, Out and InOut (powers of t)
 * or OutBounce. Nothing is stored between calls; only the two back constants are shared.
 */
using UnityEngine;

namespace IxroNix
{
    /// <summary>
    /// Easing curves that map a progress of 0..1 to an eased progress that starts at 0 and ends at
    /// 1. The back and elastic curves overshoot in between.
    /// </summary>
    public static class Easing
    {
        /// <summary>
        /// A Mode the switch does not name, such as an out-of-range int cast to Mode, goes to the
        /// default branch and behaves as Linear.
        /// </summary>
        public enum Mode
        {
            Linear,
            InSine,
            EASE_OUT_SINE,
            SineInOut,
            EaseInQuadratic,
            OutQuad,
            EaseInOutQuad,
            easeInCubic,
            EASE_OUT_CUBIC,
            InOutCubic,
            EaseInQuart,
            EaseOutQuartic,
            OutInQuart,
            QuintIn,
            EaseOutQuint,
            QuinticEaseInOut,
            ExpoOut,
            InBack,
            BackEaseOut,
            InOutBack,
            OutBounce,
            OutElastic,
            S2
        }

        /// <summary>
        /// Sets how far the back curves overshoot. For example, InBack at t = 0.5 gives 0.25 *
        /// (2.70158 * 0.5 - 1.70158), about -0.088, a dip below the start.
        /// </summary>
        const float back = 1.70158f;
        /// <summary>
        /// About 2.595, larger than back, so the halved in-out back curve still overshoots
        /// noticeably.
        /// </summary>
        const float backInOut = back * 1.525f;

        /// <summary>
        /// Values of t outside 0..1 are not clamped, so the polynomial curves keep going beyond
        /// their ends.
        /// </summary>
        public static float Ease(Mode mode, float t)
        {
            switch (mode)
            {
                case Mode.InSine:
                    return 1f - Mathf.Cos(t * Mathf.PI * 0.5f);
                case Mode.EASE_OUT_SINE:
                    return Mathf.Sin(t * Mathf.PI * 0.5f);
                case Mode.SineInOut:
                    return (1f - Mathf.Cos(t * Mathf.PI)) * 0.5f;
                case Mode.EaseInQuadratic:
                    return In(t, 2);
                case Mode.OutQuad:
                    return Out(t, 2);
                case Mode.EaseInOutQuad:
                    return InOut(t, 2);
                case Mode.easeInCubic:
                    return In(t, 3);
                case Mode.EASE_OUT_CUBIC:
                    return Out(t, 3);
                case Mode.InOutCubic:
                    return InOut(t, 3);
                case Mode.EaseInQuart:
                    return In(t, 4);
                case Mode.EaseOutQuartic:
                    return Out(t, 4);
                case Mode.OutInQuart:
                    // Out for the first half, In for the second: fast, a pause at the middle, fast.
                    return t < 0.5f ? Out(t * 2f, 4) * 0.5f : 0.5f + In(t * 2f - 1f, 4) * 0.5f;
                case Mode.QuintIn:
                    return In(t, 5);
                case Mode.EaseOutQuint:
                    return Out(t, 5);
                case Mode.QuinticEaseInOut:
                    return InOut(t, 5);
                case Mode.ExpoOut:
                    // Without this check t = 1 would give 1 - 1/1024, about 0.999, so the end is
                    // forced to exactly 1.
                    return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
                case Mode.InBack:
                    return t * t * ((back + 1f) * t - back);
                case Mode.BackEaseOut:
                    // Shifting t by one makes t = 1 give 0 + 1 = 1, so the overshoot happens
                    // before the end.
                    t -= 1f;
                    return t * t * ((back + 1f) * t + back) + 1f;
                case Mode.InOutBack:
                    // Runs over 0..2: the first half is InBack and is halved; the second half is
                    // shifted back by 2, lifted by 2 and halved, so the original t = 1 gives
                    // exactly 1.
                    t *= 2f;
                    if (t < 1f)
                    {
                        return t * t * ((backInOut + 1f) * t - backInOut) * 0.5f;
                    }
                    t -= 2f;
                    return (t * t * ((backInOut + 1f) * t + backInOut) + 2f) * 0.5f;
                case Mode.OutBounce:
                    return OutBounce(t);
                case Mode.OutElastic:
                    // Unlike the polynomial curves, this one clamps t: anything at or below 0
                    // returns 0 and anything at or above 1 returns 1, since the formula alone
                    // misses 1 at t = 1.
                    if (t <= 0f || t >= 1f)
                    {
                        return t <= 0f ? 0f : 1f;
                    }
                    return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t * 10f - 0.75f) * (2f * Mathf.PI / 3f)) + 1f;
                case Mode.S2:
                    // The second-order smoothstep: flat at both ends, 6t^5 - 15t^4 + 10t^3.
                    return t * t * t * (t * (t * 6f - 15f) + 10f);
                case Mode.Linear:
                default:
                    return t;
            }
        }

        static float In(float t, int power)
        {
            return Mathf.Pow(t, power);
        }

        static float Out(float t, int power)
        {
            // Mirrors In. For example, t = 0.5 with power 2 gives 1 - 0.25 = 0.75.
            return 1f - Mathf.Pow(1f - t, power);
        }

        static float InOut(float t, int power)
        {
            // For example, t = 0.25 with power 2 gives In(0.5, 2) * 0.5 = 0.125.
            return t < 0.5f ? In(t * 2f, power) * 0.5f : 0.5f + Out(t * 2f - 1f, power) * 0.5f;
        }

        static float OutBounce(float t)
        {
            // Four falling arcs of shrinking height, touching 1 at t = 1/2.75, 2/2.75, 2.5/2.75
            // and 1.
            if (t < 1f / 2.75f)
            {
                // 7.5625 is 2.75 squared, so this first arc reaches 1 exactly at t = 1/2.75.
                return 7.5625f * t * t;
            }
            if (t < 2f / 2.75f)
            {
                // Each later arc is centred in its interval, with its low point at 1 - 1/4, then 1
                // - 1/16, then 1 - 1/64. At t = 2/2.75 this arc gives 7.5625 * (0.5/2.75)^2 + 0.75
                // = 1.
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
        }
    }
}
