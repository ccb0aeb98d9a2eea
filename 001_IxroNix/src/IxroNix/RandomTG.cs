using UnityEngine;

namespace IxroNix
{
    /// <summary>
    /// Returns a point uniformly spread per axis inside the axis-aligned box.
    /// </summary>
    public static class RandomTG
    {
        private static Vector3 cacheMin, cacheMax;
        public static Vector3 WithinBounds(Bounds bounds)
        {
            // Static fields are shared by all callers, so calls must stay on one thread.
            cacheMin = bounds.min;
            cacheMax = bounds.max;
            return new Vector3(
                UnityEngine.Random.Range(cacheMin.x, cacheMax.x),
                UnityEngine.Random.Range(cacheMin.y, cacheMax.y),
                UnityEngine.Random.Range(cacheMin.z, cacheMax.z)
            );
        }
    }
}
