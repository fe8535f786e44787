namespace Gandalf.ViewModels.Common
{
    /// <summary>
    /// The kind of a toolbar button, which decides how the view draws it.
    /// </summary>
    public enum ToolbarButtonType
    {
        Standard,
        Cancel,
        Close,
        Navigation,
        ObrirexCenter,
        PaginatorButton,
        SortButton,
    }
}
