namespace H.Mobile.Android
{
    /// <summary>
    /// The Android side of the maker's mobile framework.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
