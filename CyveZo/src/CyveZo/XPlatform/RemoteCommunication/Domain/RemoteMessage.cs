using System.Collections.Generic;

namespace CyveZo.XPlatform.RemoteCommunication.Domain
{
    /// <summary>
    /// One message of the remote Bluetooth protocol. A request names an operation and carries
    /// an id; its response carries the same id with Success, Error and the result fields; an event
    /// (a device found, a notification, a disconnect) names the event and carries no id.
    /// </summary>
    public class RemoteMessage
    {
        public int Id { get; set; }

        /// <summary>
        /// The requested operation (see <see cref="RemoteOperation"/>); null for responses and
        /// events.
        /// </summary>
        public string Operation { get; set; }

        /// <summary>
        /// The event name (see <see cref="RemoteEvent"/>); null for requests and responses.
        /// </summary>
        public string Event { get; set; }

        public bool? Success { get; set; }

        public string Error { get; set; }

        public string DeviceId { get; set; }

        public string Name { get; set; }

        public string Service { get; set; }

        public string Characteristic { get; set; }

        public byte[] Data { get; set; }

        public bool? Enable { get; set; }

        public bool? WithoutResponse { get; set; }

        public int? DurationMs { get; set; }

        public int? Value { get; set; }

        public List<string> Uuids { get; set; }

        public List<RemoteService> Services { get; set; }

        /// <summary>
        /// What the peripheral's role tells about a device (for instruments: their identity).
        /// </summary>
        public object Description { get; set; }
    }

    public class RemoteService
    {
        public string Uuid { get; set; }

        public List<RemoteCharacteristic> Characteristics { get; set; } = new List<RemoteCharacteristic>();
    }

    public class RemoteCharacteristic
    {
        public string Uuid { get; set; }

        public int Properties { get; set; }
    }

    public static class RemoteOperation
    {
        public const string Scan = "scan";
        public const string StopScan = "stopScan";
        public const string Connect = "connect";
        public const string Disconnect = "disconnect";
        public const string Discover = "discover";
        public const string Read = "read";
        public const string Write = "write";
        public const string Notify = "notify";
        public const string NegotiateMtu = "mtu";
    }

    public static class RemoteEvent
    {
        public const string DeviceFound = "deviceFound";
        public const string Notification = "notification";
        public const string Disconnected = "disconnected";
        public const string ScanStopped = "scanStopped";
    }
}
