/*
 * Reports network state to the shared code: whether a connection is up, the link's bandwidth
 * estimates and a rough network type name. The constructor registers a NetworkBroadcastReceiver
 * for the connectivity-change broadcast. Each broadcast raises StatusChanged with the availability
 * read at that moment.
 */
using System;
using Android.Content;
using Android.Net;
using Android.Telephony;
using CyveZo.App.Common;
using TransportType = Android.Net.TransportType;

namespace Gandalf.Droid.Platform.Cloud;

public class DroidNetworkMonitor : INetworkMonitor
{
    private readonly ConnectivityManager _connectivityManager = null!;
    private readonly Context _context;

    public DroidNetworkMonitor(Context context)
    {
        _context = context;
        _connectivityManager = ConnectivityManager.FromContext(_context)!;
        var receiver = new NetworkBroadcastReceiver();
        receiver.Received += (sender, _) =>
        {
            // Availability is read again when the event fires, not taken from the broadcast
            // intent.
            StatusChanged?.Invoke(sender, new NetworkMonitorEventArgs(IsNetworkAvailable));
        };
        // The receiver is registered at runtime; on Android 7 and later, a receiver declared in
        // the manifest does not get this action.
        context.RegisterReceiver(receiver, new("android.net.conn.CONNECTIVITY_CHANGE"));
    }

    public bool IsNetworkAvailable
    {
        get
        {
            var activeConnection = _connectivityManager.ActiveNetworkInfo;
            // Only a connected network counts as available. A network that is still connecting, or
            // no active network at all, counts as unavailable.
            return activeConnection is { IsConnected: true };
        }
    }

    public event EventHandler<NetworkMonitorEventArgs>? StatusChanged;

    public int? GetDownSpeed()
    {
        var network = _connectivityManager?.ActiveNetwork;
        var capabilities = _connectivityManager?.GetNetworkCapabilities(network);
        // These are the system's bandwidth estimates in Kbps. The method returns null when no
        // capabilities are returned.
        return capabilities?.LinkDownstreamBandwidthKbps;
    }

    public int? GetUpSpeed()
    {
        var network = _connectivityManager?.ActiveNetwork;
        var capabilities = _connectivityManager?.GetNetworkCapabilities(network);
        // Same lookup as GetDownSpeed, but for the upstream estimate.
        return capabilities?.LinkUpstreamBandwidthKbps;
    }

    public string GetNetworkType()
    {
        // Retrieve the current network
        var network = _connectivityManager?.ActiveNetwork;

        // Get information about the current network
        var networkCapabilities = _connectivityManager?.GetNetworkCapabilities(network);

        // With no active network there are no capabilities, so the type is "Unknown".
        if (networkCapabilities is null)
        {
            return "Unknown";
        }

        var isWifi = networkCapabilities.HasTransport(TransportType.Wifi);
        var isCellular = networkCapabilities.HasTransport(TransportType.Cellular);
        var isVpn = networkCapabilities.HasTransport(TransportType.Vpn);
        var isWifiAware = networkCapabilities.HasTransport(TransportType.WifiAware);

        // The checks run in a fixed order: Wi-Fi, then cellular, then VPN, then Wi-Fi Aware. A
        // network with several transports is named by the first match, so a VPN that also reports
        // cellular is named by its cellular generation.
        if (isWifi)
        {
            return "Wifi";
        }

        if (isCellular)
        {
            TelephonyManager telephonyManager = (TelephonyManager)_context.GetSystemService(Context.TelephonyService);

            // The cellular generation comes from the telephony manager's current network type,
            // grouped by standard. For example, HSPA+ (Hspap) counts as 3G, and any type not
            // listed, including unknown, gives Unknown.
            switch (telephonyManager.NetworkType)
            {
                case NetworkType.Gprs:
                case NetworkType.Edge:
                case NetworkType.Cdma:
                case NetworkType.OneXrtt:
                case NetworkType.Iden:
                    return "2G";
                case NetworkType.Umts:
                case NetworkType.Evdo0:
                case NetworkType.EvdoA:
                case NetworkType.Hsdpa:
                case NetworkType.Hsupa:
                case NetworkType.Hspa:
                case NetworkType.EvdoB:
                case NetworkType.Ehrpd:
                case NetworkType.Hspap:
                    return "3G";
                case NetworkType.Lte:
                    return "4G";
                case NetworkType.Nr:
                    return "5G";
                default:
                    return "Unknown";
            }
        }

        if (isVpn)
        {
            return "Vpn";
        }

        if (isWifiAware)
        {
            return "WifiAware";
        }

        return "Unknown";
    }
}

/// <summary>
/// Passes every broadcast it receives on as a plain Received event, without looking at the intent's
/// content.
/// </summary>
public class NetworkBroadcastReceiver : BroadcastReceiver
{
    public override void OnReceive(Context context, Intent intent)
    {
        Received?.Invoke(this, EventArgs.Empty);
    }

    private DroidNetworkMonitor? _droidNetworkMonitor;

    public event EventHandler? Received;
}
