// Stand-in for Microsoft.Maui Essentials: Microsoft.Maui.Networking.Connectivity, reporting the network the host sets (internet over Wi-Fi by default).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Maui.Networking
{
    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Local = 2,
        ConstrainedInternet = 3,
        Internet = 4,
    }

    public enum ConnectionProfile
    {
        Unknown = 0,
        Bluetooth = 1,
        Cellular = 2,
        Ethernet = 3,
        WiFi = 4,
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access, IEnumerable<ConnectionProfile> connectionProfiles)
        {
            NetworkAccess = access;
            ConnectionProfiles = connectionProfiles;
        }

        public NetworkAccess NetworkAccess { get; }
        public IEnumerable<ConnectionProfile> ConnectionProfiles { get; }
    }

    public interface IConnectivity
    {
        NetworkAccess NetworkAccess { get; }
        IEnumerable<ConnectionProfile> ConnectionProfiles { get; }
        event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
    }

    public static class Connectivity
    {
        static readonly DeviceConnectivity connectivity = new DeviceConnectivity();

        public static IConnectivity Current => connectivity;

        public static NetworkAccess NetworkAccess => connectivity.NetworkAccess;
        public static IEnumerable<ConnectionProfile> ConnectionProfiles => connectivity.ConnectionProfiles;

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged
        {
            add => connectivity.ConnectivityChanged += value;
            remove => connectivity.ConnectivityChanged -= value;
        }

        /// <summary>Host/test: the network changes; subscribers hear of it when anything differs.</summary>
        public static void Report(NetworkAccess access, params ConnectionProfile[] profiles)
            => connectivity.Report(access, profiles);

        sealed class DeviceConnectivity : IConnectivity
        {
            /// <summary>
            /// Starts as internet over Wi-Fi and changes only through Report, unlike MAUI, which
            /// reads Android's connectivity service.
            /// </summary>
            ConnectionProfile[] profiles = { ConnectionProfile.WiFi };

            public NetworkAccess NetworkAccess { get; private set; } = NetworkAccess.Internet;
            public IEnumerable<ConnectionProfile> ConnectionProfiles => profiles;
            public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

            public void Report(NetworkAccess access, ConnectionProfile[] newProfiles)
            {
                newProfiles ??= Array.Empty<ConnectionProfile>();
                if (access == NetworkAccess && newProfiles.SequenceEqual(profiles))
                    return;
                NetworkAccess = access;
                profiles = newProfiles.ToArray();
                ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(access, profiles));
            }
        }
    }
}
