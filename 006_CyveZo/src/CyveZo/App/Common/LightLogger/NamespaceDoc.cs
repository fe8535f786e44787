namespace CyveZo.App.Common.LightLogger
{
    /// <summary>
    /// Lightweight logging of the maker's common library.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
