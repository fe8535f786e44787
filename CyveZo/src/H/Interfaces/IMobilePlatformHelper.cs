using System.Threading.Tasks;

namespace H.Interfaces
{
    /// <summary>
    /// Platform services the shared code asks for: turning Bluetooth on, shutting the app down.
    /// </summary>
    public interface IMobilePlatformHelper
    {
        /// <summary>
        /// Whether the app can ask the system to turn Bluetooth on (rather than sending the user
        /// to the settings).
        /// </summary>
        bool CanRequestTurnOnBluetooth();

        void ShutDownApplication();

        /// <summary>
        /// The Android side: the system dialogs for Bluetooth and location, and the location
        /// foreground service.
        /// </summary>
        public interface IDroidMobilePlatformHelper : IMobilePlatformHelper
        {
            /// <summary>
            /// Asks the user to turn Bluetooth on; true when it is on afterwards.
            /// </summary>
            Task<bool> RequestTurnOnBluetoothService();

            Task RequestTurnOnLocationServiceAsync();

            void StopDroidLocationForegroundService();
        }
    }
}
