namespace H.Mobile.Binding
{
    /// <summary>
    /// Binding of the maker's mobile framework.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
