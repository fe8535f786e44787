namespace CyveZo.App.Types
{
    /// <summary>
    /// Types shared by the maker's app libraries.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
