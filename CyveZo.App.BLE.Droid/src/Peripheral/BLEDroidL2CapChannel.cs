/*
 * Exposes an optional Bluetooth socket as an L2CAP channel with a fixed PSM. When no socket was
 * supplied, both stream methods return null.
 */
using Android.Bluetooth;

namespace CyveZo.App.BLE.Droid.Peripheral;

public class BLEDroidL2CapChannel : IBLEL2CAPChannel
{
    private readonly BluetoothSocket? _bluetoothSocket;

    public int PSM { get; }

    public BLEDroidL2CapChannel(int protocolServiceMultiplexId, BluetoothSocket? bluetoothSocket)
    {
        _bluetoothSocket = bluetoothSocket;
        PSM = protocolServiceMultiplexId;
    }
    
    public Task<Stream?> OpenInputStream()
    {
        return Task.FromResult(_bluetoothSocket?.InputStream);
    }

    public Task<Stream?> OpenOutputStream()
    {
        return Task.FromResult(_bluetoothSocket?.OutputStream);
    }
}
