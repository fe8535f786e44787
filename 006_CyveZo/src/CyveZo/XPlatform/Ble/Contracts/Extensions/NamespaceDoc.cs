namespace CyveZo.XPlatform.Ble.Contracts.Extensions
{
    /// <summary>
    /// Extensions of the Bluetooth contracts.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
