namespace CyveZo.XPlatform.Model.DB
{
    /// <summary>
    /// Stored model data of the cross-platform libraries.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
