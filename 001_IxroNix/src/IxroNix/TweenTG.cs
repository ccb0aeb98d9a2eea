using System;
using UnityEngine;
using UnityEngine.UI;

namespace IxroNix
{
    /// <summary>
    /// Static front end for TweenTGManager: every overload reads or writes one property each frame
    /// and returns the manager's tween id, or -1 when the manager refuses a zero duration.
    /// </summary>
    public static class TweenTG
    {
        /// <summary>
        /// The easing mode the overloads below use when none is given.
        /// </summary>
        public const Easing.Mode defaultEaseMode = Easing.Mode.Linear;

        #region Transforms

        /// <summary>
        /// Shared scratch values reused by the single-axis and single-channel helpers; they are
        /// only valid within one call and must not be kept across calls.
        /// </summary>
        static Vector3 cachedVector3 = Vector3.zero;
        static Vector2 cachedVector2 = Vector2.zero;
        static Color cachedColor = Color.black;

        /// <summary>
        /// Ids below zero, such as the -1 returned for a zero duration, are ignored by the manager.
        /// </summary>
        public static void Stop(int id)
        {
            SingletonBehaviour<TweenTGManager>.Instance.StopTween(id);
        }

        public static bool ValidID(int id)
        {
            return SingletonBehaviour<TweenTGManager>.Instance.ValidID(id);
        }

        #region transform

        /// <param name="transform">transform object to be affected</param>
        /// <param name="property">transform property to be changed</param>
        /// <param name="from">tween value that you'd like to start from</param>
        /// <param name="to">tween value that you'd like to end at</param>
        /// <param name="time">duration in seconds, must not be 0. If tween is set to -X then it will be unscaled time where X should be the amount of seconds the tween should take.</param>
        /// <param name="mode">easing mode type</param>
        /// <param name="finishedAction">finish callback</param>
        /// <returns>id of the tween</returns>
        public static int Tween(Transform transform, TransformVector3 property, Vector3 from, Vector3 to, float time, Easing.Mode mode = Easing.Mode.Linear, Action finishedAction = null)
        {
            // The lambda captures the target, so a destroyed target only makes SetValue return
            // early; the tween keeps running until its time ends or it is stopped.
            return SingletonBehaviour<TweenTGManager>.Instance.StartTween(time, t =>
            {
                SetValue(transform, property, EasingUtility.Interpolate(from, to, t, mode));
            }, finishedAction);
        }

        /// <param name="transform">transform object to be affected</param>
        /// <param name="property">transform property to be changed</param>
        /// <param name="to">tween value that you'd like to end at</param>
        /// <param name="time">duration in seconds, must not be 0. If tween is set to -X then it will be unscaled time where X should be the amount of seconds the tween should take.</param>
        /// <param name="mode">easing mode type</param>
        /// <param name="finishedAction">finish callback</param>
        /// <returns>id of the tween</returns>
        public static int TweenTo(Transform transform, TransformVector3 property, Vector3 to, float time, Easing.Mode mode = Easing.Mode.Linear, Action finishedAction = null)
        {
            // The start value is read once, when the tween is created, so later changes made by
            // other code are overwritten from the first frame.
            Vector3 from = GetValue(transform, property);
            return SingletonBehaviour<TweenTGManager>.Instance.StartTween(time, t =>
            {
                SetValue(transform, property, EasingUtility.Interpolate(from, to, t, mode));
            }, finishedAction);
        }

        /// <summary>
        /// A destroyed or null transform is skipped without error so running tweens survive their
        /// target being removed.
        /// </summary>
        static void SetValue(Transform transform, TransformVector3 property, Vector3 value)
        {
            if(transform == null)
            {
                return;
            }
            switch(property)
            {
                case TransformVector3.Forward:
                    transform.forward = value;
                    break;
                case TransformVector3.Scale:
                    transform.localScale = value;
                    break;
                case TransformVector3.LocalPosition:
                    transform.localPosition = value;
                    break;
                case TransformVector3.LocalRotation:
                    // Rotation is tweened as Euler angles, so interpolating across the 0/360 wrap
                    // takes the long way round, for example 350 to 10 passes through 180.
                    transform.localEulerAngles = value;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Unlike SetValue there is no null check, so TweenTo on a missing transform throws before
        /// any tween is started.
        /// </summary>
        static Vector3 GetValue(Transform transform, TransformVector3 property)
        {
            switch(property)
            {
                case TransformVector3.Forward:
                    return transform.forward;
                case TransformVector3.Scale:
                    return transform.localScale;
                case TransformVector3.LocalPosition:
                    return transform.localPosition;
                case TransformVector3.LocalRotation:
                    return transform.localEulerAngles;
                default:
                    return Vector3.zero;
            }
        }

        /// <param name="transform">transform object to be affected</param>
        /// <param name="property">transform property to be changed</param>
        /// <param name="from">single axis value that you'd like to start from</param>
        /// <param name="to">single axis value that you'd like to end at</param>
        /// <param name="time">duration in seconds, must not be 0. If tween is set to -X then it will be unscaled time where X should be the amount of seconds the tween should take.</param>
        /// <param name="mode">easing mode type</param>
        /// <param name="finishedAction">finish callback</param>
        /// <returns>id of the tween</returns>
        public static int Tween(Transform transform, TransformVector3 property, Axis3 axis, float from, float to, float time, Easing.Mode mode = Easing.Mode.Linear, Action finishedAction = null)
        {
            return SingletonBehaviour<TweenTGManager>.Instance.StartTween(time, t =>
            {
                SetValue(transform, property, axis, EasingUtility.Interpolate(from, to, t, mode));
            }, finishedAction);
        }

        /// <summary>
        /// Only the chosen axis is driven; the other two are re-read every frame, so other code may
        /// move them during the tween.
        /// </summary>
        public static int TweenTo(Transform transform, TransformVector3 property, Axis3 axis, float to, float time, Easing.Mode mode = Easing.Mode.Linear, Action finishedAction = null)
        {
            float from = GetValue(transform, property, axis);
            return SingletonBehaviour<TweenTGManager>.Instance.StartTween(time, t =>
            {
                SetValue(transform, property, axis, EasingUtility.Interpolate(from, to, t, mode));
            }, finishedAction);
        }

        static void SetValue(Transform transform, TransformVector3 property, Axis3 axis, float value)
        {
            if (transform == null) {
                return;
            }
            // Reading the full vector first keeps the untouched axes at their current values; the
            // axis enum value is used directly as the vector index.
            cachedVector3 = GetValue(transform, property);
            cachedVector3[(int)axis] = value;
            SetValue(transform, property, cachedVector3);
        }

        static float GetValue(Transform transform, TransformVector3 property, Axis3 axis)
        {
            cachedVector3 = GetValue(transform, property);
            return cachedVector3[(int)axis];
        }

        #endregion

        #region rect transform

        /// <param name="transform">transform object to be affected</param>
        /// <param name="property">transform property to be changed</param>
        /// <param name="from">tween value that you'd like to start from</param>
        /// <param name="to">tween value that you'd like to end at</param>
        /// <param name="time">duration in seconds, must not be 0. If tween is set to -X then it will be unscaled time where X should be the amount of seconds the tween should take.</param>
        /// <param name="mode">easing mode type</param>
        /// <param name="finishedAction">finish callback</param>
        /// <returns>id of the tween</returns>
        public static int Tween(RectTransform transform, RectTransformVector2 property, Vector2 from, Vector2 to, float time, Easing.Mode mode = Easing.Mode.Linear, Action finishedAction = null)
        {
            return SingletonBehaviour<TweenTGManager>.Instance.StartTween(time, t =>
            {
                SetValue(transform, property, EasingUtility.Interpolate(from, to, t, mode));
            }, finishedAction);
        }

        /// <param name="transform">transform object to be affected</param>
        /// <param name="property">transform property to be changed</param>
        /// <param name="to">tween value that you'd like to end at</param>
        /// <param name="time">duration in seconds, must not be 0. If tween is set to -X then it will be unscaled time where X should be the amount of seconds the tween should take.</param>
        /// <param name="mode">easing mode type</param>
        /// <param name="finishedAction">finish callback</param>
        /// <returns>id of the tween</returns>
        public static int TweenTo(RectTransform transform, RectTransformVector2 property, Vector3 to, float time, Easing.Mode mode = Easing.Mode.Linear, Action finishedAction = null)
        {
            // The Vector3 target is converted to Vector2 when passed on, so its z component is
            // dropped.
            Vector3 from = GetValue(transform, property);
            return SingletonBehaviour<TweenTGManager>.Instance.StartTween(time, t =>
            {
                SetValue(transform, property, EasingUtility.Interpolate(from, to, t, mode));
            }, finishedAction);
        }
        static void SetValue(RectTransform transform, RectTransformVector2 property, Vector2 value)
        {
            if (transform == null)
            {
                return;
            }
            switch (property)
            {
                case RectTransformVector2.AnchorBoth:
                    // Both anchors get the same value, which collapses any stretch into a single
                    // anchor point.
                    transform.anchorMin = transform.anchorMax = value;
                    break;
                case RectTransformVector2.AnchorMin:
                    transform.anchorMin = value;
                    break;
                case RectTransformVector2.AnchorMax:
                    transform.anchorMax = value;
                    break;
                case RectTransformVector2.AnchoredPosition:
                    transform.anchoredPosition = value;
                    break;
                case RectTransformVector2.SizeDelta:
                    transform.sizeDelta = value;
                    break;
                case RectTransformVector2.Pivot:
                    transform.pivot = value;
                    break;
                default:
                    break;
            }
        }
        static Vector2 GetValue(RectTransform transform, RectTransformVector2 property)
        {
            switch (property)
            {
                case RectTransformVector2.AnchorBoth:
                    // The start value for AnchorBoth is the midpoint, for example anchors (0,0)
                    // and (1,1) give (0.5,0.5), so a stretched rect snaps to that point on the
                    // first frame.
                    return (transform.anchorMin + transform.anchorMax) * 0.5f;
                case RectTransformVector2.AnchorMin:
                    return transform.anchorMin;
                case RectTransformVector2.AnchorMax:
                    return transform.anchorMax;
                case RectTransformVector2.AnchoredPosition:
                    return transform.anchoredPosition;
                case RectTransformVector2.SizeDelta:
                    return transform.sizeDelta;
                case RectTransformVector2.Pivot:
                    return transform.pivot;
                default:
                    return Vector2.zero;
            }
        }

        /// <param name="transform">transform object to be affected</param>
        /// <param name="property">transform property to be changed</param>
        /// <param name="from">single axis value that you'd like to start from</param>
        /// <param name="to">single axis value that you'd like to end at</param>
        /// <param name="time">duration in seconds, must not be 0. If tween is set to -X then it will be unscaled time where X should be the amount of seconds the tween should take.</param>
        /// <param name="mode">easing mode type</param>
        /// <param name="finishedAction">finish callback</param>
        /// <returns>id of the tween</returns>
        public static int Tween(RectTransform transform, RectTransformVector2 property, Axis2 axis, float from, float to, float time, Easing.Mode mode = Easing.Mode.Linear, Action finishedAction = null)
        {
            return SingletonBehaviour<TweenTGManager>.Instance.StartTween(time, t =>
            {
                SetValue(transform, property, axis, EasingUtility.Interpolate(from, to, t, mode));
            }, finishedAction);
        }

        public static int TweenTo(RectTransform transform, RectTransformVector2 property, Axis2 axis, float to, float time, Easing.Mode mode = Easing.Mode.Linear, Action finishedAction = null)
        {
            float from = GetValue(transform, property, axis);
            return SingletonBehaviour<TweenTGManager>.Instance.StartTween(time, t =>
            {
                SetValue(transform, property, axis, EasingUtility.Interpolate(from, to, t, mode));
            }, finishedAction);
        }

        static void SetValue(RectTransform transform, RectTransformVector2 property, Axis2 axis, float value)
        {
            if (transform == null)
            {
                return;
            }
            // The other axis is re-read each frame so only the chosen axis is overwritten.
            cachedVector2 = GetValue(transform, property);
            cachedVector2[(int)axis] = value;
            SetValue(transform, property, cachedVector2);
        }

        static float GetValue(RectTransform transform, RectTransformVector2 property, Axis2 axis)
        {
            cachedVector2 = GetValue(transform, property);
            return cachedVector2[(int)axis];
        }

        #endregion

        #region layout element

        /// <param name="layout">layout element object to be affected</param>
        /// <param name="property">layout element property to be changed</param>
        /// <param name="from">tween value that you'd like to start from</param>
        /// <param name="to">tween value that you'd like to end at</param>
        /// <param name="time">duration in seconds, must not be 0. If tween is set to -X then it will be unscaled time where X should be the amount of seconds the tween should take.</param>
        /// <param name="mode">easing mode type</param>
        /// <param name="finishedAction">finish callback</param>
        /// <returns>id of the tween</returns>
        public static int Tween(LayoutElement layout, LayoutElementVector2 property, Vector2 from, Vector2 to, float time, Easing.Mode mode = Easing.Mode.Linear, Action finishedAction = null)
        {
            return SingletonBehaviour<TweenTGManager>.Instance.StartTween(time, t =>
            {
                SetValue(layout, property, EasingUtility.Interpolate(from, to, t, mode));
            }, finishedAction);
        }

        /// <param name="layout">layout element object to be affected</param>
        /// <param name="property">layout element property to be changed</param>
        /// <param name="to">tween value that you'd like to end at</param>
        /// <param name="time">duration in seconds, must not be 0. If tween is set to -X then it will be unscaled time where X should be the amount of seconds the tween should take.</param>
        /// <param name="mode">easing mode type</param>
        /// <param name="finishedAction">finish callback</param>
        /// <returns>id of the tween</returns>
        public static int TweenTo(LayoutElement layout, LayoutElementVector2 property, Vector3 to, float time, Easing.Mode mode = Easing.Mode.Linear, Action finishedAction = null)
        {
            // The z component of the target is discarded by the cast below.
            Vector2 from = GetValue(layout, property);
            return SingletonBehaviour<TweenTGManager>.Instance.StartTween(time, t =>
            {
                SetValue(layout, property, EasingUtility.Interpolate(from, (Vector2)to, t, mode));
            }, finishedAction);
        }

        static void SetValue(LayoutElement layout, LayoutElementVector2 property, Vector2 value)
        {
            if (layout == null)
            {
                return;
            }
            // The vector form writes X and then Y through the single-axis setter, which is why the
            // axes cannot drift apart within one frame.
            SetValue(layout, property, Axis2.X, value.x);
            SetValue(layout, property, Axis2.Y, value.y);
        }
        static Vector2 GetValue(LayoutElement layout, LayoutElementVector2 property)
        {
            // Built from two single-axis reads, so any property outside Min, Preferred and
            // Flexible gives (0,0).
            cachedVector2.Set(GetValue(layout, property, Axis2.X), GetValue(layout, property, Axis2.Y));
            return cachedVector2;
        }

        /// <param name="layout">layout element object to be affected</param>
        /// <param name="property">layout element property to be changed</param>
        /// <param name="from">single axis value that you'd like to start from</param>
        /// <param name="to">single axis value that you'd like to end at</param>
        /// <param name="time">duration in seconds, must not be 0. If tween is set to -X then it will be unscaled time where X should be the amount of seconds the tween should take.</param>
        /// <param name="mode">easing mode type</param>
        /// <param name="finishedAction">finish callback</param>
        /// <returns>id of the tween</returns>
        public static int Tween(LayoutElement layout, LayoutElementVector2 property, Axis2 axis, float from, float to, float time, Easing.Mode mode = Easing.Mode.Linear, Action finishedAction = null)
        {
            return SingletonBehaviour<TweenTGManager>.Instance.StartTween(time, t =>
            {
                SetValue(layout, property, axis, EasingUtility.Interpolate(from, to, t, mode));
            }, finishedAction);
        }

        public static int TweenTo(LayoutElement layout, LayoutElementVector2 property, Axis2 axis, float to, float time, Easing.Mode mode = Easing.Mode.Linear, Action finishedAction = null)
        {
            float from = GetValue(layout, property, axis);
            return SingletonBehaviour<TweenTGManager>.Instance.StartTween(time, t =>
            {
                SetValue(layout, property, axis, EasingUtility.Interpolate(from, to, t, mode));
            }, finishedAction);
        }

        static void SetValue(LayoutElement layout, LayoutElementVector2 property, Axis2 axis, float value)
        {
            if (layout == null)
            {
                return;
            }

            switch (property)
            {
                case LayoutElementVector2.Min:
                    // Any axis other than X is treated as Y.
                    if (axis == Axis2.X)
                        layout.minWidth = value;
                    else
                        layout.minHeight = value;
                    break;
                case LayoutElementVector2.Preferred:
                    if (axis == Axis2.X)
                        layout.preferredWidth = value;
                    else
                        layout.preferredHeight = value;
                    break;
                case LayoutElementVector2.Flexible:
                    if (axis == Axis2.X)
                        layout.flexibleWidth = value;
                    else
                        layout.flexibleHeight = value;
                    break;
                default:
                    break;
            }
        }

        static float GetValue(LayoutElement layout, LayoutElementVector2 property, Axis2 axis)
        {
            switch (property)
            {
                case LayoutElementVector2.Min:
                    if (axis == Axis2.X)
                        return layout.minWidth;
                    else
                        return layout.minHeight;
                case LayoutElementVector2.Preferred:
                    if (axis == Axis2.X)
                        return layout.preferredWidth;
                    else
                        return layout.preferredHeight;
                case LayoutElementVector2.Flexible:
                    if (axis == Axis2.X)
                        return layout.flexibleWidth;
                    else
                        return layout.flexibleHeight;
                default:
                    return 0;
            }
        }

        #endregion

        #region ui graphic

        /// <param name="graphic">graphic element object to be affected</param>
        /// <param name="from">value that you'd like to start from</param>
        /// <param name="to">value that you'd like to end at</param>
        /// <param name="time">duration in seconds, must not be 0. If tween is set to -X then it will be unscaled time where X should be the amount of seconds the tween should take.</param>
        /// <param name="mode">easing mode type</param>
        /// <param name="finishedAction">finish callback</param>
        /// <returns>id of the tween</returns>
        public static int Tween(Graphic graphic, Color from, Color to, float time, Easing.Mode mode = Easing.Mode.Linear, Action finishedAction = null)
        {
            // Unlike the other overloads there is no null check here, so a destroyed graphic
            // throws inside the coroutine each frame.
            return SingletonBehaviour<TweenTGManager>.Instance.StartTween(time, t =>
            {
                graphic.color = EasingUtility.Interpolate(from, to, t, mode);
            }, finishedAction);
        }

        /// <param name="graphic">graphic element object to be affected</param>
        /// <param name="to">value that you'd like to end at</param>
        /// <param name="time">duration in seconds, must not be 0. If tween is set to -X then it will be unscaled time where X should be the amount of seconds the tween should take.</param>
        /// <param name="mode">easing mode type</param>
        /// <param name="finishedAction">finish callback</param>
        /// <returns>id of the tween</returns>
        public static int TweenTo(Graphic graphic, Color to, float time, Easing.Mode mode = Easing.Mode.Linear, Action finishedAction = null)
        {
            // Throws at once if graphic is null, before any tween starts.
            Color from = graphic.color;
            return SingletonBehaviour<TweenTGManager>.Instance.StartTween(time, t =>
            {
                graphic.color = EasingUtility.Interpolate(from, to, t, mode);
            }, finishedAction);
        }

        /// <param name="graphic">graphic element object to be affected</param>
        /// <param name="channel">color channel to be changed</param>
        /// <param name="from">single value that you'd like to start from</param>
        /// <param name="to">single value that you'd like to end at</param>
        /// <param name="time">duration in seconds, must not be 0. If tween is set to -X then it will be unscaled time where X should be the amount of seconds the tween should take.</param>
        /// <param name="mode">easing mode type</param>
        /// <param name="finishedAction">finish callback</param>
        /// <returns>id of the tween</returns>
        public static int Tween(Graphic graphic, Channel channel, float from, float to, float time, Easing.Mode mode = Easing.Mode.Linear, Action finishedAction = null)
        {
            return SingletonBehaviour<TweenTGManager>.Instance.StartTween(time, t =>
            {
                SetValue(graphic, channel, EasingUtility.Interpolate(from, to, t, mode));
            }, finishedAction);
        }

        public static int TweenTo(Graphic graphic, Channel channel, float to, float time, Easing.Mode mode = Easing.Mode.Linear, Action finishedAction = null)
        {
            float from = GetValue(graphic, channel);
            return SingletonBehaviour<TweenTGManager>.Instance.StartTween(time, t =>
            {
                SetValue(graphic, channel, EasingUtility.Interpolate(from, to, t, mode));
            }, finishedAction);
        }

        static void SetValue(Graphic graphic, Channel channel, float value)
        {
            if (graphic == null)
            {
                return;
            }
            // The whole colour is read and written back so the other channels keep their current
            // values; the channel enum value is used as the colour index.
            cachedColor = graphic.color;
            cachedColor[(int)channel] = value;
            graphic.color = cachedColor;
        }

        static float GetValue(Graphic graphic, Channel channel)
        {
            cachedColor = graphic.color;
            return cachedColor[(int)channel];
        }

        #endregion

        #region canvasGroup

        /// <summary>
        /// Drives CanvasGroup.alpha, which fades the group and all its children together.
        /// </summary>
        public static int Tween(CanvasGroup canvasGroup, float from, float to, float time, Easing.Mode mode = Easing.Mode.Linear, Action finishedAction = null)
        {
            return SingletonBehaviour<TweenTGManager>.Instance.StartTween(time, t =>
            {
                SetValue(canvasGroup, EasingUtility.Interpolate(from, to, t, mode));
            }, finishedAction);
        }

        public static int TweenTo(CanvasGroup canvasGroup, float to, float time, Easing.Mode mode = Easing.Mode.Linear, Action finishedAction = null)
        {
            // Throws at once if canvasGroup is null, because GetValue has no null check.
            float from = GetValue(canvasGroup);
            return SingletonBehaviour<TweenTGManager>.Instance.StartTween(time, t =>
            {
                SetValue(canvasGroup, EasingUtility.Interpolate(from, to, t, mode));
            }, finishedAction);
        }

        static void SetValue(CanvasGroup canvasGroup, float value)
        {
            if (canvasGroup == null)
            {
                return;
            }
            canvasGroup.alpha = value;
        }

        static float GetValue(CanvasGroup canvasGroup)
        {
            return canvasGroup.alpha;
        }

        #endregion

        #endregion
    }

    /// <summary>
    /// Lazily creates a manager group on first Add; the group id is dropped after Stop, so the next
    /// Add starts a new group.
    /// </summary>
    public class TweenTGGroup
    {

        int id = -1;
        public int ID { get { return id; } }
		public TweenTGGroup() {}

        /// <summary>Adds the tween id to the group. Used so events can be applied to the entire group together</summary>
        /// <param name="i">tween id</param>
        public void Add(int i)
        {
            // An id of -1 means no group exists yet or it was stopped.
            if (id < 0)
            {
                id = SingletonBehaviour<TweenTGManager>.Instance.GroupNew();
            }
            // The manager adds each tween id to its tween-to-group table with Dictionary.Add, so
            // adding the same tween to a group twice throws.
            SingletonBehaviour<TweenTGManager>.Instance.GroupAdd(id, i);
        }

        /// <summary>Adds two tweens id to the group. Used so events can be applied to the entire group together</summary>
        /// <param name="i">tween id</param>
        /// <param name="i2">tween id</param>
        public void Add(int i, int i2)
        {
            if (id < 0)
            {
                id = SingletonBehaviour<TweenTGManager>.Instance.GroupNew();
            }
            SingletonBehaviour<TweenTGManager>.Instance.GroupAdd(id, i);
            SingletonBehaviour<TweenTGManager>.Instance.GroupAdd(id, i2);
        }

        /// <summary>Adds three tweens id to the group. Used so events can be applied to the entire group together</summary>
        /// <param name="i">tween id</param>
        /// <param name="i2">tween id</param>
        /// <param name="i3">tween id</param>
        public void Add(int i, int i2, int i3)
        {
            if (id < 0)
            {
                id = SingletonBehaviour<TweenTGManager>.Instance.GroupNew();
            }
            SingletonBehaviour<TweenTGManager>.Instance.GroupAdd(id, i);
            SingletonBehaviour<TweenTGManager>.Instance.GroupAdd(id, i2);
            SingletonBehaviour<TweenTGManager>.Instance.GroupAdd(id, i3);
        }

        /// <summary>Stops all tweens within this group</summary>
        public void Stop()
        {
            // The id is cleared after stopping, so a stopped group reports as not valid and later
            // Adds create a fresh group.
            SingletonBehaviour<TweenTGManager>.Instance.GroupStop(id);
            id = -1;
        }

        /// <summary>Is this group valid, is there tweens within the group</summary>
        /// <returns>true if the group is valid</returns>
        public bool IsValid()
        {
            // Tweens leave their group when they finish, so this turns false once every tween in
            // the group has ended naturally.
            return SingletonBehaviour<TweenTGManager>.Instance.GroupContainsActiveTweens(id);
        }
    }
}
