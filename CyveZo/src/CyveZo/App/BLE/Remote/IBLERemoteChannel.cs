using System.Threading.Tasks;

namespace CyveZo.App.BLE.Remote
{
    public enum ManagerState
    {
        DISCONNECTED,
        LISTENING,
        CONNECTING,
        CONNECTED
    }

    public delegate void ManagerStateChanged(ManagerState state);

    /// <summary>
    /// A command, and its payload, received over a remote channel.
    /// </summary>
    public delegate void BLEManagerData(string command, byte[] data);

    /// <summary>
    /// A channel that carries Bluetooth commands between this app and a remote party.
    /// </summary>
    public interface IBLERemoteChannel
    {
        ManagerState State { get; }

        event ManagerStateChanged OnManagerStateChanged;

        event BLEManagerData OnData;

        Task Connect(string ip, int port = 8080);

        void Disconnect();

        void StartListening(string ip, int port = 8080);

        void StopListening();

        void SendCommand(string command, byte[] payload = null);
    }
}
