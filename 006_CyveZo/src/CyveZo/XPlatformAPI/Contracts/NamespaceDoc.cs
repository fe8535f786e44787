namespace CyveZo.XPlatformAPI.Contracts
{
    /// <summary>
    /// Contracts of the cross-platform API.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
