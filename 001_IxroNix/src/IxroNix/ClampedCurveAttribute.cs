using UnityEngine;

namespace IxroNix
{
    /// <summary>
    /// Limits an AnimationCurve field in the inspector to the box from (xMin, yMin) to (xMax, yMax);
    /// the drawing is done by a property drawer keyed to this type.
    /// </summary>
    public class ClampedCurveAttribute : PropertyAttribute
    {
        public readonly float xMin;
        public readonly float yMin;
        public readonly float xMax;
        public readonly float yMax;

        public ClampedCurveAttribute(float xMin, float yMin, float xMax, float yMax)
        {
            this.xMin = xMin;
            this.yMin = yMin;
            this.xMax = xMax;
            this.yMax = yMax;
        }
    }
}
