namespace CyveZo.App.Common.Themes
{
    /// <summary>
    /// Theme support of the maker's common library.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
