namespace CyveZo.App.Messages
{
    /// <summary>
    /// Messages the maker's libraries publish to the app.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
