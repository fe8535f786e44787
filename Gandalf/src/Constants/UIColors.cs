namespace Gandalf.Constants
{
    /// <summary>
    /// The app's named UI colours; the views take their colours from the shared themes.
    /// </summary>
    public static class UIColors
    {
    }
}
