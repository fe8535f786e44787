namespace NovaSparkle.Managers.TelecarePairing
{
    /// <summary>
    /// Pairing for the remote services.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
