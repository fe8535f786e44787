namespace RemoteCommunication.Domain.Common.CommonModels
{
    /// <summary>
    /// Common models of the remote communication domain.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
