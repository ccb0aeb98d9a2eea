// Stand-in for the engine's UnityEngine.UI.LayoutUtility: reads the enabled LayoutElement on the object (there is
// no layout system to ask otherwise). Unset or absent sizes read 0, and the preferred size is at least the
// minimum, as in the engine.
using System;

namespace UnityEngine.UI
{
    public static class LayoutUtility
    {
        static float Get(RectTransform rect, Func<LayoutElement, float> property)
        {
            if (rect == null) return 0;
            LayoutElement element = rect.GetComponent<LayoutElement>();
            if (element == null || !element.enabled) return 0;
            return Mathf.Max(0, property(element));
        }

        public static float GetMinWidth(RectTransform rect) { return Get(rect, e => e.minWidth); }
        public static float GetMinHeight(RectTransform rect) { return Get(rect, e => e.minHeight); }
        public static float GetPreferredWidth(RectTransform rect) { return Mathf.Max(GetMinWidth(rect), Get(rect, e => e.preferredWidth)); }
        public static float GetPreferredHeight(RectTransform rect) { return Mathf.Max(GetMinHeight(rect), Get(rect, e => e.preferredHeight)); }
        public static float GetFlexibleWidth(RectTransform rect) { return Get(rect, e => e.flexibleWidth); }
        public static float GetFlexibleHeight(RectTransform rect) { return Get(rect, e => e.flexibleHeight); }
    }
}
