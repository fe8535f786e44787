using CyveZo.App.Accessory.Managers;
using CyveZo.App.Accessory.Scanning;
using CyveZo.App.BLE;

namespace CyveZo.App.Accessory.Device
{
    public static class AccessoryDeviceFactory
    {
        /// <summary>
        /// An accessory over the Bluetooth device found with the advertisement. The owner, when
        /// given, is told when the accessory's name or settings change.
        /// </summary>
        public static IAccessoryDevice CreateAccessoryDevice(IAccessoryManager owner, IBLEDevice bleDevice, AccessoryAdvertisementPackage advertisementPackage, bool isDemoDevice)
        {
            return new AccessoryDevice(owner, bleDevice, advertisementPackage, isDemoDevice);
        }
    }
}
