using System;

namespace CyveZo.App.BLE
{
    /// <summary>
    /// State of the phone's Bluetooth. Several names stand for the same state.
    /// </summary>
    public enum BLEState
    {
        Unknown = 0,
        Initial = Unknown,
        Unsupported = 1,
        NotAuthorized = 2,
        Unauthorized = NotAuthorized,
        NotOn = NotAuthorized,
        Off = 3,
        PoweredOff = Off,
        POWERED_OFF = Off,
        On = 4,
        Enabled = On,
        PoweredOn = On,
        Ready = On,
        BLE_STATUS_INITIALIZED = On
    }

    /// <summary>
    /// Connection state of a remote device.
    /// </summary>
    public enum BLEDeviceState
    {
        Disconnected = 0,
        BLE_DEVICE_DISCONNECTED = Disconnected,
        DISCONNECTED = Disconnected,
        Connecting = 1,
        BLE_DEVICE_CONNECTING = Connecting,
        Connected = 2,
        BLE_DEVICE_CONNECTED = Connected
    }

    public enum BLEBondState
    {
        Unknown,
        None,
        Bonding,
        Bonded
    }

    public enum BLEStatusCode
    {
        OK,
        Failed
    }

    /// <summary>
    /// Characteristic properties, as the GATT property bits.
    /// </summary>
    [Flags]
    public enum BLEProperty
    {
        None = 0,
        Broadcast = 0x01,
        PROPERTY_BROADCAST = Broadcast,
        Read = 0x02,
        PROPERTY_READ = Read,
        WriteWithoutResponse = 0x04,
        PROPERTY_WRITE_NO_RESPONSE = WriteWithoutResponse,
        Write = 0x08,
        PROPERTY_WRITE = Write,
        Notify = 0x10,
        PROPERTY_NOTIFY = Notify,
        Indicate = 0x20,
        PROPERTY_INDICATE = Indicate,
        ReliableWrites = 0x100,
        PROPERTY_RELIABLE_WRITES = ReliableWrites,
        PresentationFormat = 0x200,
        PROPERTY_PCF = PresentationFormat
    }

    public enum PlatformOS
    {
        Unknown,
        Android,
        iOS
    }

    /// <summary>
    /// Legacy (31-byte) or extended advertisement.
    /// </summary>
    public enum PackageType
    {
        Legacy,
        Extended
    }
}
