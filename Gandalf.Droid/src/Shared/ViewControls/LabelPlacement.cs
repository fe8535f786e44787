namespace Gandalf.Droid.Shared.ViewControls
{
    /// <summary>
    /// Label placement in relation to a slider or value.
    /// </summary>
    public enum LabelPlacement
    {
        /// <summary>
        /// Left side.
        /// </summary>
        Left,
        /// <summary>
        /// Right side.
        /// </summary>
        Right,
    }
}
