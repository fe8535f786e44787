namespace H.Mobile.Navigation
{
    /// <summary>
    /// Navigation of the maker's mobile framework.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
