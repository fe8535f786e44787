namespace CyveZo.App.Common.Tracking
{
    /// <summary>
    /// Tracking helpers of the maker's common library.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
