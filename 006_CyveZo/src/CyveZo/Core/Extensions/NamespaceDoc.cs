namespace CyveZo.Core.Extensions
{
    /// <summary>
    /// Extensions of the maker's core library.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
