namespace DRANOZA.UI.Styles
{
    /// <summary>
    /// UI styles of the maker's design system.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
