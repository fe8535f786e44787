namespace RSException
{
    /// <summary>
    /// Exceptions of the remote services.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
