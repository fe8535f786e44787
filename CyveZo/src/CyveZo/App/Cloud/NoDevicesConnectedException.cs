using System;

namespace CyveZo.App.Cloud
{
    /// <summary>
    /// Thrown when a cloud call needs the user's hearing instruments and none is known to the
    /// registration.
    /// </summary>
    public class NoDevicesConnectedException : Exception
    {
        public NoDevicesConnectedException() : base("No hearing instrument is connected.")
        {
        }

        public NoDevicesConnectedException(string message) : base(message)
        {
        }
    }
}
