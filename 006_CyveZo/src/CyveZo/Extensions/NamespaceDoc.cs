namespace CyveZo.Extensions
{
    /// <summary>
    /// Extensions of the maker's libraries.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
