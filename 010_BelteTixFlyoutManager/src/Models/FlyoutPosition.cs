namespace BelteTix.FlyoutManager.Models
{
    /// <summary>
    /// The edge a flyout slides in from; the names match MahApps' Position.
    /// </summary>
    public enum FlyoutPosition
    {
        Left,
        Right,
        Top,
        Bottom
    }
}
