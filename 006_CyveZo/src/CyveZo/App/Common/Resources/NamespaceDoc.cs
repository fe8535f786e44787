namespace CyveZo.App.Common.Resources
{
    /// <summary>
    /// Shared resources of the maker's common library.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
