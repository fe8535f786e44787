namespace CyveZo.XPlatformAPI
{
    /// <summary>
    /// The cross-platform API.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
