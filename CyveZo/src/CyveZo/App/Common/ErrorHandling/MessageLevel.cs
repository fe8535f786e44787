namespace CyveZo.App.Common.ErrorHandling
{
    /// <summary>
    /// How serious a presented message or error is; Exit means the app cannot go on.
    /// </summary>
    public enum MessageLevel
    {
        Info,
        Warning,
        Error,
        Exit
    }
}
