namespace CyveZo.Model.Utilities
{
    /// <summary>
    /// Model utilities of the maker's libraries.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
