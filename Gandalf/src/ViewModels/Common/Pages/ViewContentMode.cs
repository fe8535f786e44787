namespace Gandalf.ViewModels.Common.Pages
{
    /// <summary>
    /// How an image is placed in its view.
    /// </summary>
    public enum ViewContentMode
    {
        Center,
    }
}
