namespace IxroNix
{
    /// <summary>
    /// RectTransform property a TweenTG tween drives. AnchorBoth sets both anchors to one point.
    /// </summary>
    public enum RectTransformVector2
    {
        AnchorBoth,
        AnchorMin,
        AnchorMax,
        AnchoredPosition,
        SizeDelta,
        Pivot
    }
}
