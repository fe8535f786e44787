namespace CyveZo.App.Services
{
    /// <summary>
    /// Services of the maker's app framework.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
