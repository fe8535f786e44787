namespace Utils.Helpers
{
    /// <summary>
    /// Utility helpers.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
