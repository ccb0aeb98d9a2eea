using System;
using UnityEngine;

/// <summary>
/// A min-max range of a float value. Can be inspected in the editor with a default drawer.
/// </summary>
namespace IxroNix
{
    [Serializable]
    public struct Range
    {
        [SerializeField]
        private float min;
        [SerializeField]
        private float max;

        public float Min
        {
            get { return min; }
            set { min = value; }
        }
        public float Max
        {
            get { return max; }
            set { max = value; }
        }

        /// <summary>
        /// Lerp clamps t to 0..1, so results stay between min and max, e.g. 2..6 with t 0.25 gives
        /// 3.
        /// </summary>
        public float Evaluate(float t)
        {
            return Mathf.Lerp(min, max, t);
        }
    }
}
