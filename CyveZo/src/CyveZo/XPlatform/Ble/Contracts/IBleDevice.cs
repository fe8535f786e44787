/*
 * Contract for one Bluetooth device as the manager sees it: its identity, connection state, signal
 * and MTU, the events it raises as these change, and the operations to connect, discover services,
 * negotiate the MTU, bond and open a connection-oriented channel. Services are reached through
 * DiscoverServices, and characteristics through each service in turn.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CyveZo.XPlatform.Ble.Contracts.Events;

namespace CyveZo.XPlatform.Ble.Contracts
{
    public interface IBleDevice
    {
        Guid DeviceId { get; }

        string Name { get; }

        DeviceState State { get; }

        int Rssi { get; }

        SignalStrength SignalStrength { get; }

        /// <summary>
        /// The payload size of one packet (the MTU less the ATT header).
        /// </summary>
        int MtuSize { get; }

        bool IsBonded { get; }

        IReadOnlyList<IBleService> Services { get; }

        IBleManager BleManager { get; }

        event EventHandler<DisconnectedEventArgs> Disconnected;

        event EventHandler<MtuSizeChangedEventArgs> MtuSizeChanged;

        event EventHandler<NameChangedEventArgs> NameChanged;

        event EventHandler<StateChangeEventArgs> StateChanged;

        event EventHandler<ConnectionParametersUpdateEventArgs> ConnectionParameterUpdate;

        event EventHandler<PacketLengthUpdateEventArgs> PacketLengthUpdate;

        event EventHandler<SignalStrengthChangedEventArgs> SignalStrengthChanged;

        Task Connect(CancellationToken token);

        Task Disconnect();

        /// <summary>
        /// RemoteCommunicationPeripheral calls this with no UUIDs to list every service, and with
        /// one UUID to find a single service, taking the first result.
        /// </summary>
        Task<IEnumerable<IBleService>> DiscoverServices(params Uuid[] uuid);

        Task ForgetServices();

        Task<int> NegotiateMtu();

        Task UpdatePacketLength(int requestedLength);

        Task<IDeviceIdentity> PerformBonding(string passcode);

        /// <summary>
        /// psm selects the channel, and the returned channel reports it back as Psm. The channel is
        /// IDisposable, so whoever holds it disposes it.
        /// </summary>
        Task<ICoChannel> CreateCoChannel(int psm);
    }

    /// <summary>
    /// What bonding with a device established about it.
    /// </summary>
    public interface IDeviceIdentity
    {
        Guid DeviceId { get; }
    }

    /// <summary>
    /// A connection-oriented channel to a device.
    /// </summary>
    public interface ICoChannel : IDisposable
    {
        int Psm { get; }
    }
}
