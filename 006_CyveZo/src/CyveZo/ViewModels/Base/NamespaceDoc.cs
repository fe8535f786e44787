namespace CyveZo.ViewModels.Base
{
    /// <summary>
    /// Base view models of the maker's libraries.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
