using System;

namespace CyveZo.App.Common
{
    /// <summary>
    /// Whether the phone has a network, what kind, and how fast its link is.
    /// </summary>
    public interface INetworkMonitor
    {
        bool IsNetworkAvailable { get; }

        /// <summary>
        /// Raised when the network comes, goes or changes kind.
        /// </summary>
        event EventHandler<NetworkMonitorEventArgs> StatusChanged;

        /// <summary>
        /// The kinds of network in use (e.g. "WiFi"), or "None".
        /// </summary>
        string GetNetworkType();

        /// <summary>
        /// The link's download speed in kbit/s; null when the platform does not tell.
        /// </summary>
        int? GetDownSpeed();

        /// <summary>
        /// The link's upload speed in kbit/s; null when the platform does not tell.
        /// </summary>
        int? GetUpSpeed();
    }
}
