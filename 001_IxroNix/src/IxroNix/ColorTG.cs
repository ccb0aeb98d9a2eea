/*
 * Static colour constants, plus Color extensions that return copies with alpha or RGB replaced, or
 * a hex string.
 */
using UnityEngine;

namespace IxroNix
{
    public static class ColorTG
    {
        public static readonly Color clearWhite = new Color(1f, 1f, 1f, 0f);
        public static readonly Color orange = new Color(255f/255f, 165f/255f, 0);

        /// <summary>
        /// A shared scratch value that each setter call overwrites. Color is a struct, so the
        /// values returned are copies.
        /// </summary>
        public static Color cacheColor;

        public static Color SetAlpha(this Color c, float a)
        {
            cacheColor = c;
            cacheColor.a = a;
            return cacheColor;
        }

        public static Color SetRGB(this Color c, Color newC)
        {
            cacheColor = c;
            cacheColor.r = newC.r;
            cacheColor.g = newC.g;
            cacheColor.b = newC.b;
            return cacheColor;
        }

        /// <summary>
        /// "#RRGGBB" for rich-text colour tags; alpha is left out.
        /// </summary>
        public static string ToHex(this Color c)
        {
            // Channels are clamped to 0..1 before scaling, so (1, 0, 0) gives "#FF0000".
            return "#" + Mathf.RoundToInt(Mathf.Clamp01(c.r) * 255f).ToString("X2") + Mathf.RoundToInt(Mathf.Clamp01(c.g) * 255f).ToString("X2") + Mathf.RoundToInt(Mathf.Clamp01(c.b) * 255f).ToString("X2");
        }
    }
}
