namespace CyveZo.App.Diagnostics.Firebase.Tracking
{
    /// <summary>
    /// Tracking over Firebase.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
