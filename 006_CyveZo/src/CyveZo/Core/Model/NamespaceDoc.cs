namespace CyveZo.Core.Model
{
    /// <summary>
    /// Models of the maker's core library.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
