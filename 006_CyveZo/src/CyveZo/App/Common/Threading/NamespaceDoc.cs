namespace CyveZo.App.Common.Threading
{
    /// <summary>
    /// Threading helpers of the maker's common library.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
