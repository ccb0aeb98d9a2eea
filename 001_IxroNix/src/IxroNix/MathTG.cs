using System;
using System.Collections.Generic;
using UnityEngine;

namespace IxroNix
{
    public static class MathTG
    {
        public static float LerpUnclamped(float from, float to, float value)
        {
            // Value is not clamped, e.g. from 0, to 10, value 1.5 gives 15.
            return (1.0f - value) * from + value * to;
        }
        /// <summary>
        /// Maps linearly and extrapolates outside the source range, e.g. 5 from 0..10 to 100..200
        /// gives 150. Equal low1 and high1 divide by zero.
        /// </summary>
        public static float Remap(float value, float low1, float high1, float low2, float high2)
        {
            return low2 + (value - low1) * (high2 - low2) / (high1 - low1);
        }
        /// <summary>
        /// Rounds to a multiple of step, e.g. 2.34 with step 0.1 gives 2.3. Dividing by the
        /// reciprocal keeps the result the nearest float, not 2.3000002.
        /// </summary>
        public static float RoundToNearest(this float value, float step)
        {
            return Mathf.Round(value / step) / (1f / step);
        }
        public static bool IsWithin(float value, float min, float max, bool inclusive = true) {
            if (inclusive) return (value >= min && value <= max);
            return (value > min && value < max);
        }
        /// <summary>
        /// Blends any number of float values together based on the value. 
        /// The last item in the sortedValues list should have the highest threshold value, otherwise it will not be reached.
        /// </summary>
        public static float BlendFloatsLinear(float blendValue, List<FloatBlendValueItem> sortedValues)
        {
            // Values below the first threshold, or above the last, return the last item's value.
            if (sortedValues.Count <= 0) return 0;
            for (int i = 0; i < sortedValues.Count - 1; i++)
            {
                var thres1 = sortedValues[i].threshold;
                var thres2 = sortedValues[i + 1].threshold;
                if (blendValue >= thres1 && blendValue <= thres2)
                {
                    var blendDistance = blendValue - thres1;
                    var blendLength = thres2 - thres1;
                    // Two equal neighbouring thresholds give 0/0 here; Lerp of NaN does not give a
                    // usable result.
                    var normalizedBlend = blendDistance / blendLength;
                    return Mathf.Lerp(sortedValues[i].value, sortedValues[i + 1].value, normalizedBlend);
                }
            }
            return sortedValues[sortedValues.Count - 1].value;
        }

        [Serializable]
        public struct FloatBlendValueItem
        {
            public float threshold;
            public float value;
            public FloatBlendValueItem(float thresh, float val)
            {
                threshold = thresh;
                value = val;
            }
        }
    }
}
