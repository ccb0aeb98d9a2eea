namespace IxroNix
{
    /// <summary>
    /// Component of a Vector2; the value is the vector index TweenTG writes.
    /// </summary>
    public enum Axis2
    {
        X,
        Y
    }
}
