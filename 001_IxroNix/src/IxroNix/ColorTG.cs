using UnityEngine;

namespace IxroNix
{
    public static class ColorTG
    {
        public static readonly Color clearWhite = new Color(1f, 1f, 1f, 0f);
        public static readonly Color orange = new Color(255f/255f, 165f/255f, 0);

        /// <summary>
        /// Shared scratch value that every SetAlpha and SetRGB call overwrites. The returned Color
        /// is a struct copy.
        /// </summary>
        public static Color cacheColor;

        public static Color SetAlpha(Color c, float a)
        {
            cacheColor = c;
            cacheColor.a = a;
            return cacheColor;
        }

        public static Color SetRGB(Color c, Color newC)
        {
            cacheColor = c;
            cacheColor.r = newC.r;
            cacheColor.g = newC.g;
            cacheColor.b = newC.b;
            return cacheColor;
        }
    }
}
