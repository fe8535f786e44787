namespace CyveZo.App.Diagnostics.Firebase.Crashes
{
    /// <summary>
    /// Crash reporting over Firebase.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
