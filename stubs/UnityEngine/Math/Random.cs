// Stands in for UnityEngine.Random: a seeded System.Random, so runs repeat; InitState reseeds it.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random generator = new System.Random(0);

        public static void InitState(int seed)
        {
            generator = new System.Random(seed);
        }

        /// <summary>A number in [0, 1], both ends included.</summary>
        public static float value
        {
            get { return (float)(generator.Next(0, int.MaxValue) / (double)(int.MaxValue - 1)); }
        }

        /// <summary>A number in [min, max], both ends included.</summary>
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        /// <summary>A whole number from min up to but not including max (from max excluded to min when max &lt; min).</summary>
        public static int Range(int min, int max)
        {
            if (min < max)
            {
                return (int)(min + (long)(generator.NextDouble() * ((long)max - min)));
            }
            if (min > max)
            {
                return (int)(min - (long)(generator.NextDouble() * ((long)min - max)));
            }
            return min;
        }

        /// <summary>A point inside or on a sphere of radius 1, uniformly spread.</summary>
        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (p.sqrMagnitude <= 1f)
                    {
                        return p;
                    }
                }
            }
        }
    }
}
