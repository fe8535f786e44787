namespace CyveZo.App.Common.Enums
{
    /// <summary>
    /// Enumerations of the maker's common library.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
