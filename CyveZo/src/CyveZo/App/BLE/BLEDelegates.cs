namespace CyveZo.App.BLE
{
    public delegate void BLEStateChanged(BLEState state);

    public delegate void FoundScannedDevice(IBLEDevice device, BLEAdvertisementPackage advertisementPackage, int rssi);

    public delegate void DeviceNameChanged(IBLEDevice device);

    public delegate void DeviceStateChanged(IBLEDevice device);

    public delegate void DeviceBondStateChanged(IBLEDevice device);

    public delegate void RSSINotify(IBLEDevice device, float rssi);

    public delegate void CharacteristicChanged(IBLECharacteristics characteristics);

    /// <summary>
    /// Supplies the bytes to write at the moment the write runs.
    /// </summary>
    public delegate byte[] DataToWrite();
}
