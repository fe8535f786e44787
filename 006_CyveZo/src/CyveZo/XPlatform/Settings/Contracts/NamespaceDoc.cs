namespace CyveZo.XPlatform.Settings.Contracts
{
    /// <summary>
    /// Settings contracts of the cross-platform libraries.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
