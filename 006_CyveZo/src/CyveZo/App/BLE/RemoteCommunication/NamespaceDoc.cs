namespace CyveZo.App.BLE.RemoteCommunication
{
    /// <summary>
    /// Remote communication over Bluetooth.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
