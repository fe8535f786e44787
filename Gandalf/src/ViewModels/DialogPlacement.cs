namespace Gandalf.ViewModels
{
    /// <summary>
    /// Where a dialog is placed on the screen.
    /// </summary>
    public enum DialogPlacement
    {
        NotSet,
        Top,
        Bottom,
    }
}
