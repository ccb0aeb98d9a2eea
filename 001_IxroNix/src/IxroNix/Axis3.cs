namespace IxroNix
{
    /// <summary>
    /// Component of a Vector3; the value is the vector index TweenTG writes.
    /// </summary>
    public enum Axis3
    {
        x,
        y,
        z
    }
}
