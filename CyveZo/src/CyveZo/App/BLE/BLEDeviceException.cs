using System;

namespace CyveZo.App.BLE
{
    /// <summary>
    /// A Bluetooth command on a device failed.
    /// </summary>
    public class BLEDeviceException : Exception
    {
        public BLEDeviceException(IBLEDevice device)
            : this(device, "Bluetooth command failed on device " + device?.UUID)
        {
        }

        public BLEDeviceException(IBLEDevice device, string message) : base(message)
        {
            Device = device;
        }

        public IBLEDevice Device { get; }
    }

    /// <summary>
    /// The device is not connected, or the connection dropped during the command.
    /// </summary>
    public class BLEDeviceDisconnectedException : BLEDeviceException
    {
        public BLEDeviceDisconnectedException(IBLEDevice device)
            : base(device, "Device " + device?.UUID + " is disconnected")
        {
        }

        public BLEDeviceDisconnectedException(IBLEDevice device, string message) : base(device, message)
        {
        }
    }
}
