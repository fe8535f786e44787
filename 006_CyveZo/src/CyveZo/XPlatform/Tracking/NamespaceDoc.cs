namespace CyveZo.XPlatform.Tracking
{
    /// <summary>
    /// Tracking of the cross-platform libraries.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
