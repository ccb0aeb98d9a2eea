/*
 * Random helpers that give a point inside a Bounds or a random element of a list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace IxroNix
{
    public static class RandomTG
    {
        /// <summary>
        /// Static scratch fields shared by all calls.
        /// </summary>
        private static Vector3 cacheMin, cacheMax;
        public static Vector3 WithinBounds(Bounds bounds)
        {
            cacheMin = bounds.min;
            cacheMax = bounds.max;
            // Float Random.Range includes both ends, so the point can lie on the bounds' surface.
            return new Vector3(
                UnityEngine.Random.Range(cacheMin.x, cacheMax.x),
                UnityEngine.Random.Range(cacheMin.y, cacheMax.y),
                UnityEngine.Random.Range(cacheMin.z, cacheMax.z)
            );
        }

        /// <summary>
        /// A random entry, or default(T) for a null or empty list.
        /// </summary>
        public static T GetRandomEntry<T>(this List<T> list)
        {
            if (list == null || list.Count == 0)
            {
                return default(T);
            }
            // Integer Random.Range excludes its maximum, so the index runs from 0 to Count - 1.
            return list[UnityEngine.Random.Range(0, list.Count)];
        }
    }
}
