/*
 * Adapts one Android GATT descriptor to IBLEDescriptor. It keeps a link back to the characteristic
 * that owns it and converts the Android UUID to a Guid.
 */
using Android.Bluetooth;

namespace CyveZo.App.BLE.Droid;

internal class BLEDroidDescriptor : IBLEDescriptor
{
    private BLEDroidCharacteristics owner;
    internal BluetoothGattDescriptor descriptor;

    internal BLEDroidDescriptor(BLEDroidCharacteristics owner, BluetoothGattDescriptor descriptor)
    {
        this.owner = owner;
        this.descriptor = descriptor;
    }

    public IBLECharacteristics Characteristic => owner;

    public Guid UUID => Guid.Parse(descriptor.Uuid!.ToString()!);
}
