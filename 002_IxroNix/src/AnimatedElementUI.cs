/*
 * Moves a RectTransform between its anchored position captured at setup and that position plus
 * AnchoredDelta, either by snapping or by starting a tween that returns an id. Setup records the
 * rest position, and every other method calls it on first use, so the rest position is wherever
 * the element sits at the first call.
 */
using UnityEngine;
using IxroNix;
using static IxroNix.Easing;

[System.Serializable]
public class AnimatedElementUI
{
    [SerializeField]
    private RectTransform transform;
    public RectTransform Transform { get { return transform; } }

    [SerializeField]
    private Vector2 anchoredDelta = Vector2.zero;
    public Vector2 AnchoredDelta { get { return anchoredDelta; } set { anchoredDelta = value; } }

    [SerializeField]
    private Mode mode;
    
    [SerializeField]
    private float time;
    public float Time { get { return time; } }

    /// <summary>
    /// Rest position. It is only valid once Setup has run, which is why each public method checks
    /// initialized first.
    /// </summary>
    private Vector2 defaultAnchoredPosition = Vector2.zero;

    private bool initialized = false;

    /// <summary>
    /// Calling this again re-captures the current position, so calling it while the element is at
    /// its offset would turn the offset into the new rest position.
    /// </summary>
    public void Setup()
    {
        defaultAnchoredPosition = transform.anchoredPosition;
        initialized = true;
    }

    public void SetToFromPosition()
    {
        if (!initialized)
        {
            Setup();
        }

        transform.anchoredPosition = defaultAnchoredPosition + AnchoredDelta;
    }

    public void SetDefaultPosition()
    {
        if (!initialized)
        {
            Setup();
        }

        transform.anchoredPosition = defaultAnchoredPosition;
    }

    /// <summary>
    /// With fromOffset true the tween runs from rest+delta back to rest; with false it runs from
    /// rest out to rest+delta. For example, rest (0,0) with delta (0,-100) and true animates from
    /// (0,-100) to (0,0).
    /// </summary>
    public int StartTween(bool fromOffset = true)
    {
        if (!initialized)
        {
            Setup();
        }

        if (fromOffset)
        {
            return TweenTG.Tween(transform, RectTransformVector2.AnchoredPosition, defaultAnchoredPosition + AnchoredDelta, defaultAnchoredPosition, -time, mode);
        }
        else
        {
            return TweenTG.Tween(transform, RectTransformVector2.AnchoredPosition, defaultAnchoredPosition, defaultAnchoredPosition + AnchoredDelta, -time, mode);
        }
    }
}
