namespace IxroNix
{
    /// <summary>
    /// Colour channel; the value is the Color index TweenTG writes.
    /// </summary>
    public enum Channel
    {
        r,
        g,
        b,
        alpha
    }
}
