namespace CyvezoCommon.Constants
{
    /// <summary>
    /// Constants shared by the maker's apps.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
