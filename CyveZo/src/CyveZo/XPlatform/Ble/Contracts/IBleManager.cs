using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CyveZo.XPlatform.Ble.Contracts.Events;

namespace CyveZo.XPlatform.Ble.Contracts
{
    /// <summary>
    /// Bluetooth LE as the remote-communication library sees it: scanning and the devices found.
    /// </summary>
    public interface IBleManager
    {
        IReadOnlyList<IBleDevice> FoundDevices { get; }

        bool IsScanning { get; }

        BleManagerState State { get; }

        event EventHandler<DeviceUpdateEventArgs> DeviceUpdate;

        event EventHandler<BleManagerStateChangeEventArgs> StateChanged;

        event EventHandler<ScanStateChangedEventArgs> ScanStateChanged;

        /// <summary>
        /// Scans for the duration; an empty UUID list finds every device.
        /// </summary>
        Task StartScanning(TimeSpan duration, ScanType scanType, params Uuid[] uuids);

        Task StopScanning();
    }
}
