namespace CyveZo.XPlatformAPI.Ble
{
    /// <summary>
    /// Bluetooth of the cross-platform API.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
