using System;

namespace CyveZo.XPlatform.Ble.Contracts.Exceptions
{
    /// <summary>
    /// A Bluetooth command failed.
    /// </summary>
    public class BleCommandException : Exception
    {
        public BleCommandException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// The connection to the device could not be made.
    /// </summary>
    public class ConnectionException : Exception
    {
        public ConnectionException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// The device is not connected.
    /// </summary>
    public class NotConnectedException : Exception
    {
        public NotConnectedException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
