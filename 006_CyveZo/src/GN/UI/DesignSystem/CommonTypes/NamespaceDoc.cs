namespace GN.UI.DesignSystem.CommonTypes
{
    /// <summary>
    /// Common types of the maker's design system.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
