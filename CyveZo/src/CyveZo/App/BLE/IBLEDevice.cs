/*
 * Describes a remote Bluetooth LE device: its name, UUID, connection and bond state, services and
 * MTU, with events for name, state, bond and signal-strength changes. Connecting, discovering
 * services, bonding, requesting an MTU and opening an L2CAP channel are asynchronous and return
 * the resulting state, services, size or channel.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CyveZo.App.BLE
{
    /// <summary>
    /// A remote Bluetooth LE device.
    /// </summary>
    public interface IBLEDevice
    {
        event DeviceNameChanged OnDeviceNameChanged;

        event DeviceStateChanged OnDeviceStateChanged;

        event DeviceBondStateChanged OnDeviceBondStateChanged;

        event RSSINotify OnRSSIReceived;

        string Name { get; }

        Guid UUID { get; }

        BLEDeviceState State { get; }

        BLEBondState BondedState { get; }

        bool ReconnectOnDisconnect { get; set; }

        List<IBLEService> Services { get; }

        uint MTU { get; }

        Task<BLEDeviceState> Connect(int timeout = -1, bool autoConnect = true, CancellationToken cancellationToken = default(CancellationToken));

        Task<BLEDeviceState> Disconnect();

        Task<List<IBLEService>> DiscoverServices(List<Guid> serviceUUIDs = null);

        Task RefreshDeviceCache();

        Task<BLEBondState> CreateBond();

        /// <summary>
        /// Asks for an MTU; returns the one granted.
        /// </summary>
        Task<uint> RequestMTU(uint size);

        Task<IBLEL2CAPChannel> OpenL2CAPChannel(int psm);
    }
}
