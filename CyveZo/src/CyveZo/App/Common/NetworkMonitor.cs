/*
 * Reports network availability from the platform's Connectivity API and re-raises its change event
 * as StatusChanged, carrying the new availability. The constructor subscribes to the static
 * ConnectivityChanged event and Dispose unsubscribes; a monitor that is never disposed stays
 * referenced by that event and keeps firing. Link speeds come only from the optional function, and
 * without one both are null.
 */
using System;
using System.Linq;
using Microsoft.Maui.Networking;

namespace CyveZo.App.Common
{
    /// <summary>
    /// The network as the platform's connectivity reports it. Link speeds come from the platform
    /// function given, when there is one.
    /// </summary>
    public class NetworkMonitor : INetworkMonitor, IDisposable
    {
        private readonly Func<(int? down, int? up)> _linkSpeeds;

        public NetworkMonitor(Func<(int? down, int? up)> linkSpeeds = null)
        {
            _linkSpeeds = linkSpeeds;
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
        }

        /// <summary>
        /// Constrained internet counts as available; local-only access or no access does not.
        /// </summary>
        public bool IsNetworkAvailable => Connectivity.NetworkAccess == NetworkAccess.Internet
                                         || Connectivity.NetworkAccess == NetworkAccess.ConstrainedInternet;

        public event EventHandler<NetworkMonitorEventArgs> StatusChanged;

        public string GetNetworkType()
        {
            var profiles = Connectivity.ConnectionProfiles?.ToList();
            // Gives profile names joined by commas, such as "WiFi,Cellular", or "None" when there
            // are no profiles or no usable access.
            return profiles == null || profiles.Count == 0 || !IsNetworkAvailable ? "None" : string.Join(",", profiles);
        }

        /// <summary>
        /// The speed function is called anew for each getter, so down and up come from separate
        /// calls.
        /// </summary>
        public int? GetDownSpeed() => _linkSpeeds?.Invoke().down;

        public int? GetUpSpeed() => _linkSpeeds?.Invoke().up;

        public void Dispose()
        {
            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
        }

        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            StatusChanged?.Invoke(this, new NetworkMonitorEventArgs(IsNetworkAvailable));
        }
    }
}
