/*
 * Contract for the accessory scanner: the found list with found and lost events, plus starting,
 * stopping and clearing. The task from StartScanning lasts for the whole scan, and StopScanning
 * ends it.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;

namespace CyveZo.App.Accessory.Scanning
{
    /// <summary>
    /// Scans for accessories over Bluetooth and keeps the ones found.
    /// </summary>
    public interface IAccessoryScanManager
    {
        ObservableCollection<AccessoryScanItem> FoundDevices { get; }

        event EventHandler<ScanningDeviceEventArgs> OnDeviceFound;

        event EventHandler<ScanningDeviceEventArgs> OnDeviceLost;

        bool IsScanning { get; }

        Task StartScanning(CancellationTokenSource scanCancellationTokenSource = null, bool cleanUp = true);

        void StopScanning();

        void ClearFoundDevices();
    }
}
