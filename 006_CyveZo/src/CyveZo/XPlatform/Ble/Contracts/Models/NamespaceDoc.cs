namespace CyveZo.XPlatform.Ble.Contracts.Models
{
    /// <summary>
    /// Models of the Bluetooth contracts.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
