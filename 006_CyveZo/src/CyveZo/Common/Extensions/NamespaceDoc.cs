namespace CyveZo.Common.Extensions
{
    /// <summary>
    /// Extensions of the maker's common code.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
