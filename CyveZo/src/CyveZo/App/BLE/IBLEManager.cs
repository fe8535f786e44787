using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CyveZo.App.BLE
{
    /// <summary>
    /// The phone's Bluetooth LE: state, scanning, and the remote devices it knows.
    /// </summary>
    public interface IBLEManager
    {
        event BLEStateChanged OnStateChanged;

        PlatformOS Platform { get; }

        BLEState State { get; }

        bool IsScanning { get; }

        void Initialize();

        Task<BLEState> GetStateAsync(CancellationToken cancellationToken);

        /// <summary>
        /// The devices the phone knows that offer one of the services (all of them for an empty
        /// list).
        /// </summary>
        Task<List<IBLEDevice>> RetrieveDevices(List<Guid> serviceUUIDs);

        void ClearCachedDevices();

        /// <summary>
        /// Scans until StopScanning, reporting each advertisement to the callback; a null or empty
        /// list scans for every device.
        /// </summary>
        void StartScanning(FoundScannedDevice callback, List<Guid> serviceUUIDs);

        void StopScanning();

        IBLEDevice CreateDevice(Guid uuid);

        Task<BLEHostInformation> GetHostInformation();

        bool IsLeAudioConnectionSupported();

        /// <summary>
        /// Opens an L2CAP channel for a remote device to connect to; returns its PSM.
        /// </summary>
        Task<int> PublishL2CAPChannel(bool encryptionRequired);

        Task UnpublishL2CAPChannel(int psm);

        event EventHandler<L2CAPChannelAcceptedArgs> AcceptedL2CAPChannel;

        Task PublishService(BLEService service);

        Task UnpublishService(BLEService service);

        Task StartAdvertising();

        Task StopAdvertising();
    }
}
