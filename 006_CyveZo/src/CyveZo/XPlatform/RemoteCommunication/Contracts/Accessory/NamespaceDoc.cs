namespace CyveZo.XPlatform.RemoteCommunication.Contracts.Accessory
{
    /// <summary>
    /// Accessory contracts of the remote communication library.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
