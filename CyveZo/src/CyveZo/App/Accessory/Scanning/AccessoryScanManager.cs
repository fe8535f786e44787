/*
 * Runs one accessory scan at a time. StartScanning starts a Bluetooth scan filtered to the
 * accessory service, then loops about once a second, pruning stale items, until its token source
 * is cancelled. Bluetooth callbacks arrive in DeviceScanned, which records the item and the time
 * it was last seen. The callback and the loop change FoundDevices and _lastSeen only under one
 * lock, and they raise events only after releasing it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CyveZo.App.Accessory.Device;
using CyveZo.App.Accessory.Managers;
using CyveZo.App.BLE;
using CyveZo.App.Common.Logging;

namespace CyveZo.App.Accessory.Scanning
{
    /// <summary>
    /// Scans for accessories over Bluetooth. An advertisement that carries accessory data adds
    /// the accessory to <see cref="FoundDevices"/> (or refreshes it) and raises
    /// <see cref="OnDeviceFound"/>; an accessory not heard for
    /// <see cref="LostAfter"/> is removed again. A stored accessory that is heard gets its fresh
    /// advertisement (battery level, firmware version).
    /// </summary>
    public class AccessoryScanManager : IAccessoryScanManager
    {
        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<AccessoryScanManager>();

        /// <summary>
        /// Age after which an item counts as lost. Pruning runs about once a second, so an item is
        /// removed between 10 and roughly 11 seconds after its last advertisement.
        /// </summary>
        public static readonly TimeSpan LostAfter = TimeSpan.FromSeconds(10);

        private readonly IBLEManager _bleManager;
        private readonly IAccessoryManager _accessoryManager;
        /// <summary>
        /// Guards FoundDevices and _lastSeen, which both the Bluetooth callback and the scan loop
        /// change.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// Last advertisement time per device UUID, in UTC. An item is pruned only when it has an
        /// entry here.
        /// </summary>
        private readonly Dictionary<Guid, DateTime> _lastSeen = new Dictionary<Guid, DateTime>();
        /// <summary>
        /// Token source of the running scan, or null. It also marks which StartScanning call owns
        /// the scan.
        /// </summary>
        private CancellationTokenSource _scanCancellation;

        public AccessoryScanManager(IBLEManager bleManager, IAccessoryManager accessoryManager)
        {
            _bleManager = bleManager ?? throw new ArgumentNullException(nameof(bleManager));
            _accessoryManager = accessoryManager ?? throw new ArgumentNullException(nameof(accessoryManager));
        }

        public ObservableCollection<AccessoryScanItem> FoundDevices { get; } = new ObservableCollection<AccessoryScanItem>();

        public event EventHandler<ScanningDeviceEventArgs> OnDeviceFound;

        public event EventHandler<ScanningDeviceEventArgs> OnDeviceLost;

        public bool IsScanning { get; private set; }

        public async Task StartScanning(CancellationTokenSource scanCancellationTokenSource = null, bool cleanUp = true)
        {
            // A second call while a scan runs returns at once. It neither cleans up nor takes the
            // new token source.
            if (IsScanning)
            {
                return;
            }

            if (cleanUp)
            {
                ClearFoundDevices();
            }

            // A caller's own token source lets it stop the scan directly; StopScanning cancels
            // this same source.
            var cancellation = _scanCancellation = scanCancellationTokenSource ?? new CancellationTokenSource();
            IsScanning = true;
            _bleManager.StartScanning(DeviceScanned, new List<Guid> { AccessoryGatt.Service });
            Logger.Trace("Started scanning for accessories");

            try
            {
                while (!cancellation.IsCancellationRequested)
                {
                    // Cancelling the token makes the delay throw OperationCanceledException, which
                    // ends the loop.
                    await Task.Delay(TimeSpan.FromSeconds(1), cancellation.Token);
                    RemoveLostDevices();
                }
            }
            catch (OperationCanceledException)
            {
                // Scanning ends when the cancellation is requested.
            }
            finally
            {
                // Only the call whose source is still current tears the scan down, so an older run
                // cannot stop a scan owned by a newer source.
                if (_scanCancellation == cancellation)
                {
                    _bleManager.StopScanning();
                    IsScanning = false;
                    _scanCancellation = null;
                    Logger.Trace("Stopped scanning for accessories");
                }
            }
        }

        public void StopScanning()
        {
            // Only requests the stop. The StartScanning task then stops the Bluetooth scan and
            // clears IsScanning once its delay is cancelled.
            _scanCancellation?.Cancel();
        }

        public void ClearFoundDevices()
        {
            // Clears the list without raising OnDeviceLost for the removed items.
            lock (_lock)
            {
                FoundDevices.Clear();
                _lastSeen.Clear();
            }
        }

        private void DeviceScanned(IBLEDevice device, BLEAdvertisementPackage advertisementPackage, int rssi)
        {
            var accessoryAdvertisement = new AccessoryAdvertisementPackage(advertisementPackage);
            // Advertisements without accessory data are ignored, so such devices never enter the
            // list.
            if (device == null || !accessoryAdvertisement.IsAccessory)
            {
                return;
            }

            AccessoryScanItem item;
            lock (_lock)
            {
                // Items are matched by UUID, so each device has one item, updated in place on
                // every advertisement.
                item = FoundDevices.FirstOrDefault(i => i.Uuid == device.UUID);
                if (item == null)
                {
                    item = new AccessoryScanItem { Device = device };
                    FoundDevices.Add(item);
                }

                item.AdvertisementPackage = accessoryAdvertisement;
                item.Rssi = rssi;
                _lastSeen[device.UUID] = DateTime.UtcNow;
            }

            // A stored accessory with this UUID gets the fresh advertisement; an unknown UUID
            // gives null and is skipped.
            _accessoryManager.GetDevice(device.UUID)?.UpdateAdvertisementPackageData(accessoryAdvertisement);

            // Raised for every accessory advertisement, not only for a first sighting.
            OnDeviceFound?.Invoke(this, new ScanningDeviceEventArgs(item));
        }

        private void RemoveLostDevices()
        {
            List<AccessoryScanItem> lost;
            lock (_lock)
            {
                var limit = DateTime.UtcNow - LostAfter;
                // ToList copies the matches before anything is removed, since removing from the
                // collection while enumerating it would throw. Example: an item last seen at t=0
                // and checked at t=10.5 has limit 0.5, so it is lost.
                lost = FoundDevices.Where(i => _lastSeen.TryGetValue(i.Uuid, out var seen) && seen < limit).ToList();
                foreach (var item in lost)
                {
                    FoundDevices.Remove(item);
                    _lastSeen.Remove(item.Uuid);
                }
            }

            foreach (var item in lost)
            {
                // Raised after the lock is released, once per removed item.
                OnDeviceLost?.Invoke(this, new ScanningDeviceEventArgs(item));
            }
        }
    }
}
