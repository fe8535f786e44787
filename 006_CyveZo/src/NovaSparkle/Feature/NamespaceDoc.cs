namespace NovaSparkle.Feature
{
    /// <summary>
    /// Feature switches of the remote services.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
