namespace CyveZo.ViewModels.Settings
{
    /// <summary>
    /// Settings view models of the maker's libraries.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
