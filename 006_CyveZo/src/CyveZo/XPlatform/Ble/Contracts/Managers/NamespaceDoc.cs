namespace CyveZo.XPlatform.Ble.Contracts.Managers
{
    /// <summary>
    /// Managers of the Bluetooth contracts.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
