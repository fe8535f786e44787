/*
 * Bluetooth protocols a firmware update takes; only RFU exists.
 */
namespace CyveZo.App.Accessory.Enums
{
    public enum BleProtocol
    {
        RFU,
    }
}
