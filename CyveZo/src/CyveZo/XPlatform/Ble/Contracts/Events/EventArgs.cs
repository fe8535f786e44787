/*
 * Event payloads raised by the Bluetooth contracts. Each class takes its values in the constructor
 * and exposes them through get-only properties, so a handler sees exactly what the raiser passed.
 * They carry device sightings, manager and device state transitions, disconnect reasons, MTU,
 * name, connection parameter, packet length and signal strength changes, and the values of
 * characteristic notifications and indications.
 */
using System;
using System.Collections.Generic;

namespace CyveZo.XPlatform.Ble.Contracts.Events
{
    /// <summary>
    /// Raised for every device sighting; RemoteCommunicationPeripheral forwards only the sightings
    /// whose IsNew is true.
    /// </summary>
    public class DeviceUpdateEventArgs : EventArgs
    {
        public DeviceUpdateEventArgs(IBleDevice device, bool isNew)
        {
            Device = device;
            IsNew = isNew;
        }

        public IBleDevice Device { get; }

        /// <summary>
        /// True on the first sighting in the current scan.
        /// </summary>
        public bool IsNew { get; }
    }

    /// <summary>
    /// Carries both the old and the new state, so a handler can act on the transition and not only
    /// on the result.
    /// </summary>
    public class BleManagerStateChangeEventArgs : EventArgs
    {
        public BleManagerStateChangeEventArgs(BleManagerState oldState, BleManagerState newState)
        {
            OldState = oldState;
            NewState = newState;
        }

        public BleManagerState OldState { get; }

        public BleManagerState NewState { get; }
    }

    public class ScanStateChangedEventArgs : EventArgs
    {
        public ScanStateChangedEventArgs(ScanState state)
        {
            State = state;
        }

        public ScanState State { get; }
    }

    public class DisconnectedEventArgs : EventArgs
    {
        /// <summary>
        /// The reason is passed through unchanged, and RemoteCommunicationPeripheral forwards it to
        /// the remote party as the message Value.
        /// </summary>
        public DisconnectedEventArgs(int reason)
        {
            Reason = reason;
        }

        public int Reason { get; }
    }

    public class MtuSizeChangedEventArgs : EventArgs
    {
        public MtuSizeChangedEventArgs(int mtuSize)
        {
            MtuSize = mtuSize;
        }

        public int MtuSize { get; }
    }

    public class NameChangedEventArgs : EventArgs
    {
        public NameChangedEventArgs(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class StateChangeEventArgs : EventArgs
    {
        public StateChangeEventArgs(DeviceState oldState, DeviceState newState)
        {
            OldState = oldState;
            NewState = newState;
        }

        public DeviceState OldState { get; }

        public DeviceState NewState { get; }
    }

    /// <summary>
    /// Interval, latency and timeout are plain ints stored as given, and no unit conversion is
    /// applied here.
    /// </summary>
    public class ConnectionParametersUpdateEventArgs : EventArgs
    {
        public ConnectionParametersUpdateEventArgs(int interval, int latency, int timeout)
        {
            Interval = interval;
            Latency = latency;
            Timeout = timeout;
        }

        public int Interval { get; }

        public int Latency { get; }

        public int Timeout { get; }
    }

    public class PacketLengthUpdateEventArgs : EventArgs
    {
        public PacketLengthUpdateEventArgs(int packetLength)
        {
            PacketLength = packetLength;
        }

        public int PacketLength { get; }
    }

    public class SignalStrengthChangedEventArgs : EventArgs
    {
        public SignalStrengthChangedEventArgs(SignalStrength signalStrength)
        {
            SignalStrength = signalStrength;
        }

        public SignalStrength SignalStrength { get; }
    }

    /// <summary>
    /// Value is a read-only view of the received bytes; RemoteCommunicationPeripheral turns it into
    /// an array with ToArray before sending it.
    /// </summary>
    public class NotificationReceivedEventArgs : EventArgs
    {
        public NotificationReceivedEventArgs(IBleCharacteristic characteristic, IReadOnlyCollection<byte> value)
        {
            Characteristic = characteristic;
            Value = value;
        }

        public IBleCharacteristic Characteristic { get; }

        public IReadOnlyCollection<byte> Value { get; }
    }

    /// <summary>
    /// Has the same shape as NotificationReceivedEventArgs but is raised through the
    /// IndicationReceived event.
    /// </summary>
    public class IndicationReceivedEventArgs : EventArgs
    {
        public IndicationReceivedEventArgs(IBleCharacteristic characteristic, IReadOnlyCollection<byte> value)
        {
            Characteristic = characteristic;
            Value = value;
        }

        public IBleCharacteristic Characteristic { get; }

        public IReadOnlyCollection<byte> Value { get; }
    }
}
