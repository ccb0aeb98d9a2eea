namespace IxroNix
{
    /// <summary>
    /// LayoutElement size pair a TweenTG tween drives: the width is the x and the height the y.
    /// </summary>
    public enum LayoutElementVector2
    {
        Min,
        Preferred,
        Flexible
    }
}
