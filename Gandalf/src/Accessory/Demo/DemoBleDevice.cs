/*
 * A Bluetooth LE device that does no radio work. It always reports itself connected and bonded,
 * and each operation completes at once with a fixed or echoed result.
 */
using System.Threading;
using CyveZo.App.BLE;

namespace Gandalf.Accessory.Demo;

public class DemoBleDevice : IBLEDevice
{
    public string Name { get; }

    public Guid UUID { get; }

    public BLEDeviceState State => BLEDeviceState.Connected;

    public BLEBondState BondedState => BLEBondState.Bonded;

    public bool ReconnectOnDisconnect { get; set; }

    /// <summary>
    /// Services is null, while DiscoverServices returns an empty list, so code reading this
    /// property must handle null.
    /// </summary>
    public List<IBLEService> Services => null;

    public uint MTU => 176;

    /// <summary>
    /// None of these events is raised here, as state never changes.
    /// </summary>
    public event DeviceStateChanged OnDeviceStateChanged;
    public event RSSINotify OnRSSIReceived;
    public event DeviceBondStateChanged OnDeviceBondStateChanged;
    public event DeviceNameChanged OnDeviceNameChanged;

    public DemoBleDevice(string name)
    {
        Name = name;
        UUID = Guid.NewGuid();
    }

    /// <summary>
    /// Passing a uuid keeps a device's identity stable across instances; the other constructor
    /// makes a new random one each time.
    /// </summary>
    public DemoBleDevice(string name, Guid uuid)
    {
        Name = name;
        UUID = uuid;
    }

    public Task<BLEDeviceState> Connect(int timeout = -1, bool autoConnect = true, CancellationToken cancellationToken = default)
    {
        return Task.FromResult(BLEDeviceState.Connected);
    }

    public Task<BLEDeviceState> Disconnect()
    {
        return Task.FromResult(BLEDeviceState.Disconnected);
    }

    public Task<List<IBLEService>> DiscoverServices(List<Guid> serviceUUIDs = null)
    {
        return Task.FromResult(new List<IBLEService>());
    }

    public Task RefreshDeviceCache()
    {
        return Task.FromResult(0);
    }

    public Task<BLEBondState> CreateBond()
    {
        return Task.FromResult(BLEBondState.Bonded);
    }

    /// <summary>
    /// Echoes the request, e.g. 512 in gives 512 out, yet MTU stays 176.
    /// </summary>
    public Task<uint> RequestMTU(uint mtuSize)
    {
        return Task.FromResult(mtuSize);
    }

    /// <summary>
    /// Callers must expect NotSupportedException here.
    /// </summary>
    public Task<IBLEL2CAPChannel> OpenL2CAPChannel(int psm)
    {
        throw new NotSupportedException();
    }
}
