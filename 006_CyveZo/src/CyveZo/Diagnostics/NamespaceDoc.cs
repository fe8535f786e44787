namespace CyveZo.Diagnostics
{
    /// <summary>
    /// Diagnostics of the maker's libraries.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
