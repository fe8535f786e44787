/*
 * Enums shared by the Bluetooth contracts: manager and device connection states, a three-level
 * signal strength, scan type and scan state, and the property flags of a characteristic.
 */
using System;

namespace CyveZo.XPlatform.Ble.Contracts
{
    public enum BleManagerState
    {
        Off,
        On
    }

    public enum DeviceState
    {
        Disconnected,
        Connecting,
        Connected
    }

    public enum SignalStrength
    {
        Low,
        Medium,
        High
    }

    public enum ScanType
    {
        Passive,
        Active
    }

    public enum ScanState
    {
        Idle,
        Scanning
    }

    /// <summary>
    /// Marked Flags so that properties combine bitwise; for example, PROPERTY_READ |
    /// PROPERTY_NOTIFY is 0x12.
    /// </summary>
    [Flags]
    public enum CharProperties
    {
        PROPERTY_BROADCAST = 0x01,
        PROPERTY_READ = 0x02,
        PROPERTY_WRITE_NO_RESPONSE = 0x04,
        PROPERTY_WRITE = 0x08,
        PROPERTY_NOTIFY = 0x10,
        PROPERTY_INDICATE = 0x20,
        PROPERTY_RELIABLE_WRITES = 0x100,
        PROPERTY_PCF = 0x200
    }
}
