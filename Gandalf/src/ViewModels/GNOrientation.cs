namespace Gandalf.ViewModels
{
    /// <summary>
    /// The orientation of a dialog's buttons.
    /// </summary>
    public enum GNOrientation
    {
        Horizontal,
        Vertical,
    }
}
