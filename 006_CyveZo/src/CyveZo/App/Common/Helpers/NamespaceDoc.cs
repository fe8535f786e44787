namespace CyveZo.App.Common.Helpers
{
    /// <summary>
    /// Helpers of the maker's common library.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
