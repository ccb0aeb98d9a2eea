namespace IxroNix
{
    /// <summary>
    /// Transform property a TweenTG tween drives. Scale is the local scale.
    /// </summary>
    public enum TransformVector3
    {
        Forward,
        LocalPosition,
        LocalRotation,
        Scale
    }
}
