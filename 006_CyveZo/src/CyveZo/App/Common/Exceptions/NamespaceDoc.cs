namespace CyveZo.App.Common.Exceptions
{
    /// <summary>
    /// Exceptions of the maker's common library.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
