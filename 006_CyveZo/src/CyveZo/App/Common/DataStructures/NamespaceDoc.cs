namespace CyveZo.App.Common.DataStructures
{
    /// <summary>
    /// Data structures of the maker's common library.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
