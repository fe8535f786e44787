namespace NGResources
{
    /// <summary>
    /// Resources of the maker's app framework.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
