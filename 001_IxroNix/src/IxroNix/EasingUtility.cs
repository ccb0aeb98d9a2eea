using UnityEngine;

namespace IxroNix
{
    /// <summary>
    /// Interpolates from one value to another along an easing curve. t is not clamped, so a curve
    /// that overshoots, such as BackEaseOut, carries the value past its end points.
    /// </summary>
    public static class EasingUtility
    {
        public static float Interpolate(float from, float to, float t, Easing.Mode mode = Easing.Mode.Linear)
        {
            return from + (to - from) * Easing.Ease(mode, t);
        }

        public static Vector2 Interpolate(Vector2 from, Vector2 to, float t, Easing.Mode mode = Easing.Mode.Linear)
        {
            return Vector2.LerpUnclamped(from, to, Easing.Ease(mode, t));
        }

        public static Vector3 Interpolate(Vector3 from, Vector3 to, float t, Easing.Mode mode = Easing.Mode.Linear)
        {
            return Vector3.LerpUnclamped(from, to, Easing.Ease(mode, t));
        }

        public static Color Interpolate(Color from, Color to, float t, Easing.Mode mode = Easing.Mode.Linear)
        {
            return Color.LerpUnclamped(from, to, Easing.Ease(mode, t));
        }

        public static Quaternion Interpolate(Quaternion from, Quaternion to, float t, Easing.Mode mode = Easing.Mode.Linear)
        {
            return Quaternion.SlerpUnclamped(from, to, Easing.Ease(mode, t));
        }
    }
}
