namespace DRANOZA.Xamarin.Font
{
    /// <summary>
    /// Fonts of the maker's design system.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
