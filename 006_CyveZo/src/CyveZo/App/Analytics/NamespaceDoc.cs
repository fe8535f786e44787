namespace CyveZo.App.Analytics
{
    /// <summary>
    /// The app's analytics.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
