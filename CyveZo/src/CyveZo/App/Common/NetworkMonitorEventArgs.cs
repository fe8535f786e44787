using System;

namespace CyveZo.App.Common
{
    /// <summary>
    /// Carries whether a network is available at the moment the status changed.
    /// </summary>
    public class NetworkMonitorEventArgs : EventArgs
    {
        public NetworkMonitorEventArgs(bool isNetworkAvailable)
        {
            IsNetworkAvailable = isNetworkAvailable;
        }

        public bool IsNetworkAvailable { get; }
    }
}
