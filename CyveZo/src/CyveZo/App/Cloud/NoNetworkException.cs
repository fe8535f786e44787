using System;

namespace CyveZo.App.Cloud
{
    /// <summary>
    /// Thrown when a cloud call is made while the device has no network.
    /// </summary>
    public class NoNetworkException : Exception
    {
        public NoNetworkException() : base("No network connection is available.")
        {
        }

        public NoNetworkException(string message) : base(message)
        {
        }
    }
}
