using System;
using UnityEngine;

namespace IxroNix
{
    /// <summary>
    /// Lets a RectTransform or CanvasGroup start its own tween, e.g. rect.TweenTo(...); each call
    /// hands on to the TweenTG overload of the same shape and returns its tween id.
    /// </summary>
    public static class TweenTGExtensions
    {
        public static int Tween(this RectTransform transform, RectTransformVector2 property, Vector2 from, Vector2 to, float time, Easing.Mode mode = Easing.Mode.Linear, Action finishedAction = null)
        {
            return TweenTG.Tween(transform, property, from, to, time, mode, finishedAction);
        }

        public static int TweenTo(this RectTransform transform, RectTransformVector2 property, Vector2 to, float time, Easing.Mode mode = Easing.Mode.Linear, Action finishedAction = null)
        {
            return TweenTG.TweenTo(transform, property, to, time, mode, finishedAction);
        }

        public static int Tween(this CanvasGroup canvasGroup, float from, float to, float time, Easing.Mode mode = Easing.Mode.Linear, Action finishedAction = null)
        {
            return TweenTG.Tween(canvasGroup, from, to, time, mode, finishedAction);
        }

        public static int TweenTo(this CanvasGroup canvasGroup, float to, float time, Easing.Mode mode = Easing.Mode.Linear, Action finishedAction = null)
        {
            return TweenTG.TweenTo(canvasGroup, to, time, mode, finishedAction);
        }
    }
}
