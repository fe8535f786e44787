namespace CyveZo.CommonDataFormatAPI.Common
{
    /// <summary>
    /// Common parts of the maker's data format.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
