namespace CyveZo.Common.Model
{
    /// <summary>
    /// Models of the maker's common code.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
