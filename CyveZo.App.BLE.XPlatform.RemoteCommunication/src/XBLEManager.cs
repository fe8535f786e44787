/*
 * Wraps the platform IBLEManager behind the IBleManager contract. Scan results, platform state
 * changes and scan start and stop all go through an injected IXBLEInvoker. Every platform device
 * gets exactly one XBLEDevice wrapper, cached by UUID for the manager's lifetime. FoundDevices is
 * rebuilt on each scan from those same wrappers. A scan ends in one of two ways: a fire-and-forget
 * timeout task, or StopScanning cancelling that timeout's token. In both cases, the timeout task
 * is what stops the platform scan and raises Idle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using CyveZo.App.Common.Logging;
using CyveZo.XPlatform.RemoteCommunication.GNR.HearingInstrumentIdentityProvider;
using CyveZo.XPlatform.Ble.Contracts;
using CyveZo.XPlatform.Ble.Contracts.Events;

namespace CyveZo.App.BLE.XPlatform.RemoteCommunication
{
    public delegate T IXBLAction<T>();

    /// <summary>
    /// XBLEManager, its devices and its services pass their scan, state and discovery work through
    /// Invoke; the action's return value, which is often a Task, is handed straight back.
    /// </summary>
    public interface IXBLEInvoker
    {
        T Invoke<T>(IXBLAction<T> action);
    }

    public class XBLEManager : IBleManager, IDisposable
    {
        protected IBLEManager _manager;
        /// <summary>
        /// Cleared on every StartScanning, unlike _wrappedDevices, which keeps wrappers across
        /// scans.
        /// </summary>
        private readonly List<IBleDevice> _discoveredDevices = new List<IBleDevice>();
        private readonly Dictionary<System.Guid, XBLEDevice> _wrappedDevices = new Dictionary<System.Guid, XBLEDevice>();
        private readonly IXBLEInvoker _invoker;
        private BleManagerState _oldState;
        /// <summary>
        /// Non-null only while a scan is running; IsScanning and the timeout task both rely on
        /// this.
        /// </summary>
        private CancellationTokenSource _scanCancel;
        private bool _disposedValue;

        public XBLEManager(IBLEManager aManager, IXBLEInvoker aInvoker)
        {
            _manager = aManager;
            _invoker = aInvoker;
            // Seeds the previous state, so the first StateChanged event reports a real old-to-new
            // transition.
            _oldState = State;

            _manager.OnStateChanged += Manager_OnStateChanged;
        }

        public IReadOnlyList<IBleDevice> FoundDevices => _discoveredDevices;

        public bool IsScanning => _scanCancel != null;

        public BleManagerState State => _manager.State.ToBleManagerState();

        public IXBLEInvoker Invoker => _invoker;

        public bool ForceWriteReliable { get; set; }

        public event EventHandler<DeviceUpdateEventArgs> DeviceUpdate;

        public event EventHandler<BleManagerStateChangeEventArgs> StateChanged;

        public event EventHandler<ScanStateChangedEventArgs> ScanStateChanged;

        public virtual Task StartScanning(TimeSpan duration, ScanType scanType, params Uuid[] uuids)
        {
            _invoker.Invoke(() =>
                {
                    // A new scan cancels the pending timeout of a previous one. That timeout then
                    // leaves the platform scan and state to the new scan.
                    _scanCancel?.Cancel();
                    _scanCancel = new CancellationTokenSource();
                    _discoveredDevices.Clear();

                    ScanStateChanged?.Invoke(this, new ScanStateChangedEventArgs(ScanState.Scanning));

                    // An empty UUID array becomes a null filter for the platform scan instead of
                    // an empty list.
                    _manager.StartScanning(HandleFoundScannedDevice, uuids.Length == 0 ? null : uuids.Select(e => e.Value).ToList());

                    // Not awaited: the timeout runs in the background, and StartScanning returns a
                    // completed task at once.
                    SendStopScanEvent(duration);

                    return Task.FromResult<object>(null);
                });

            return Task.FromResult<object>(null);
        }

        private async Task SendStopScanEvent(TimeSpan duration)
        {
            await _invoker.Invoke(async () =>
            {
                // Captures the source created for this scan, so the checks below can tell whether
                // a newer scan has taken over.
                var cts = _scanCancel;
                try
                {
                    // The duration is truncated to whole milliseconds, e.g. 2.5 s waits 2500 ms;
                    // cancellation throws, and the empty catch swallows it.
                    await Task.Delay((int)duration.TotalMilliseconds, cts.Token);
                }
                catch { }

                // A different non-null source means StartScanning ran again, so only this scan's
                // own source is disposed and the new scan is left running.
                if (_scanCancel != null && _scanCancel != cts)
                {
                    cts.Dispose();
                    return Task.FromResult<object>(null);
                }

                // Reached after a normal timeout or after StopScanning has cleared the field; both
                // paths stop the platform scan and report Idle.
                _manager.StopScanning();

                ScanStateChanged?.Invoke(this, new ScanStateChangedEventArgs(ScanState.Idle));
                // The _scanCancel read here is this scan's source or null.
                _scanCancel?.Dispose();
                _scanCancel = null;

                return Task.FromResult<object>(null);
            });
        }

        public virtual async Task StopScanning()
        {
            // Clearing the field before cancelling makes IsScanning false at once, and the timeout
            // task then takes the stop path, not the superseded path.
            var cancel = _scanCancel;
            _scanCancel = null;

            cancel?.Cancel();

            // The actual platform stop happens later, in the timeout task's continuation, not
            // before this method returns.
            await Task.Yield();
        }


        protected void ClearDiscoveredDevices()
        {
            _discoveredDevices.Clear();
        }

        protected void HandleFoundScannedDevice(IBLEDevice device, BLEAdvertisementPackage advertismentData, int rssi)
        {
            // Converts the raw advertisement into the hearing-instrument form before the shared
            // handling below.
            HIAdvertisementPackage hiAdvertisemntPackage = new HIAdvertisementPackage(advertismentData);

            HandleFoundScannedHIDevice(device, hiAdvertisemntPackage, rssi);
        }

        protected void HandleFoundScannedHIDevice(IBLEDevice device, HIAdvertisementPackage hiAdvertisemntPackage, int rssi)
        {
            _invoker.Invoke<object>(() =>
            {
                bool isNew = false;

                // Reuses the wrapper already cached for this UUID, so references held by earlier
                // callers stay valid across scans.
                if (!_wrappedDevices.TryGetValue(device.UUID, out XBLEDevice wrapper))
                {
                    wrapper = new XBLEDevice(this, device);
                    _wrappedDevices.Add(device.UUID, wrapper);
                }

                // isNew is true only for the first report of a device within the current scan,
                // because _discoveredDevices is cleared when a scan starts.
                if (!_discoveredDevices.Contains(wrapper))
                {
                    _discoveredDevices.Add(wrapper);
                    isNew = true;
                }

                // The advertisement and RSSI are updated before the event, so handlers see the
                // latest values.
                wrapper.AdvertisementPackage = hiAdvertisemntPackage;
                wrapper.Rssi = rssi;

                DeviceUpdate?.Invoke(this, new DeviceUpdateEventArgs(wrapper, isNew));

                return null;
            });
        }

        private void Manager_OnStateChanged(BLEState state)
        {
            _invoker.Invoke<object>(() =>
            {
                var curState = State;

                // For example, going from Off to On raises (Off, On), and On then becomes the
                // stored previous state.
                StateChanged?.Invoke(this, new BleManagerStateChangeEventArgs(_oldState, curState));

                _oldState = curState;

                return null;
            });
        }

        public virtual IHearingInstrumentIdentityProvider CreateIdentityProvider()
        {
            return new XBLEHearingInstrumentProvider(this);
        }

        public IBleDevice CreateDevice(IBLEDevice device)
        {
            // Shares the scan path's cache, so a device created here and later found by a scan
            // resolves to the same wrapper.
            if (!_wrappedDevices.TryGetValue(device.UUID, out XBLEDevice wrapper))
            {
                wrapper = new XBLEDevice(this, device);
                _wrappedDevices.Add(device.UUID, wrapper);
            }
            return wrapper;
        }

        /// <summary>
        /// Runs at most once: it starts StopScanning without awaiting it and disconnects every
        /// cached wrapper.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    StopScanning();

                    foreach (var wrapper in _wrappedDevices.Values)
                    {
                        wrapper.Disconnect();
                    }
                }

                _disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
        }
    }
}
