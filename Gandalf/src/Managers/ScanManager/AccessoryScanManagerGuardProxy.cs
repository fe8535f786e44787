/*
 * Wraps an accessory scan manager and passes the found devices, device events, stopping and scan
 * state straight through to it, but gates StartScanning. A start goes ahead only when some
 * instrument in the live hearing system supports BLE audio. On platforms other than iOS, starts
 * are also rate-limited: timestamps of recorded attempts sit in a queue, and when five fall within
 * the last 30 seconds the start waits until the oldest leaves that window. A start requested while
 * such a wait is pending returns without scanning. StopScanning, or a newer wait, cancels the
 * pending one through the shared token source.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CyveZo.App.Accessory.Scanning;
using CyveZo.App.BLE;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;

namespace Gandalf.Managers.ScanManager;

public class AccessoryScanManagerGuardProxy : IAccessoryScanManager, IDisposable
{
    protected static readonly ILogger Logger = LogProvider.LogManager.GetLogger<AccessoryScanManagerGuardProxy>();
    private readonly IAccessoryScanManager _guardedManager;
    private readonly IHearingModel _hearingModel;
    private CancellationTokenSource _scanGuardCancellationTokenSource;
    /// <summary>
    /// True while a guard token source exists and has not been cancelled by StopScanning or by a
    /// newer wait.
    /// </summary>
    public bool IsWaitingForSafeScanAttempt => _scanGuardCancellationTokenSource != null && !_scanGuardCancellationTokenSource.IsCancellationRequested;
    /// <summary>
    /// Set only for the length of a guard delay; while it is set, IsSafeToScan turns away further
    /// start attempts.
    /// </summary>
    private bool _waitingForSafeScanAttempt;
    /// <summary>
    /// Holds UTC DateTime stamps of recorded start attempts, oldest first; AddScanAttempt caps it
    /// at SafeMaxScanAttempts entries.
    /// </summary>
    private readonly Queue _scanAttempts = new();
    private readonly TimeSpan SafeScanAttemptWindow = TimeSpan.FromSeconds(30);
    private const int SafeMaxScanAttempts = 5;

    public AccessoryScanManagerGuardProxy(IAccessoryScanManager guardedManager, IHearingModel hearingModel)
    {
        _guardedManager = guardedManager;
        _hearingModel = hearingModel;
    }
    public ObservableCollection<AccessoryScanItem> FoundDevices => _guardedManager.FoundDevices;

    public event EventHandler<ScanningDeviceEventArgs> OnDeviceFound
    {
        add => _guardedManager.OnDeviceFound += value;
        remove => _guardedManager.OnDeviceFound -= value;
    }

    public event EventHandler<ScanningDeviceEventArgs> OnDeviceLost
    {
        add => _guardedManager.OnDeviceLost += value;
        remove => _guardedManager.OnDeviceLost -= value;
    }

    private bool IsBluetoothLowEnergyAudioSupportedByAnyInstrument()
    {
        return _hearingModel.LiveHearingSystem.IsFeatureSupportedByAnyInstrument(SupportedFeatures.BLE_AUDIO);
    }

    public async Task StartScanning(CancellationTokenSource scanCancellationTokenSource = null, bool cleanUp = true)
    {
        if (IsBluetoothLowEnergyAudioSupportedByAnyInstrument())
        {
            // The attempt is recorded inside IsSafeToScan even when the inner manager turns out to
            // be scanning already and is not restarted.
            if (!await IsSafeToScan())
            {
                return;
            }

            if (_guardedManager.IsScanning == false)
            {
                await _guardedManager.StartScanning(scanCancellationTokenSource, true);
            }
            
        }
        else
        {
            Logger.Trace($"{nameof(StartScanning)}: Bluetooth Low Energy Audio is not supported by any instrument, method call aborted");
        }
    }

    public void ClearFoundDevices()
    {
        _guardedManager.ClearFoundDevices();
    }

    public void StopScanning()
    {
        // Cancelling first makes a pending guard delay end with false, so a start that is still
        // waiting never begins after this stop.
        _scanGuardCancellationTokenSource?.Cancel();
        if (_guardedManager.IsScanning)
        {
            _guardedManager.StopScanning();
        }
    }

    public bool IsScanning => _guardedManager.IsScanning;
    
    /// <summary>
    /// Returns false when another start is already waiting or when the wait is cancelled; on true
    /// the attempt is already queued and counts toward the next check.
    /// </summary>
    private async Task<bool> IsSafeToScan()
    {
        // The android and windows BLE stack is mostly rated around 5 scans in 30 seconds,
        // there is no need to guard on iOS
        if (H.Mobile.Platform.IsIOS)
        {
            return true;
        }

        // prevent multiple attempts to start scanning
        // if a scan attempt was invoked elsewhere and waiting to proceeed
        if (_waitingForSafeScanAttempt)
        {
            Logger.Trace("Already waiting to safely start BLE scanning for accessory devices");
            return false;
        }

        // wait until scanning can start without being cancelled as abuse
        if (!await GuardAgainstScanningAbuse())
        {
            return false;
        }

        // record a safe scan attempt
        AddScanAttempt();

        return true;
    }

    private async Task<bool> GuardAgainstScanningAbuse()
    {
        var now = DateTime.UtcNow;
        var safeTime = now.Add(-SafeScanAttemptWindow);
        // Counts stamps newer than now minus 30 s; for example, stamps at 0, 5, 10, 15 and 20 s
        // checked at 25 s give 5, so the caller must wait.
        int scanCountToCheck = _scanAttempts.Cast<DateTime>().Count(scanAttempt => scanAttempt > safeTime);
        Logger.Trace("Scan attempts in the last {0}s: {1}", SafeScanAttemptWindow.Seconds, scanCountToCheck);
        if (scanCountToCheck < SafeMaxScanAttempts)
        {
            return true;
        }

        // waiting for the enqueued time-stamp to glide through the scan window
        _waitingForSafeScanAttempt = true;
        // The queue cannot be empty here because at least five stamps were counted; Peek returns
        // the oldest, so with the example above the wait is 30 − (25 − 0) = 5 s.
        var waitPeriod = SafeScanAttemptWindow - (DateTime.UtcNow - (DateTime)_scanAttempts.Peek());
        Logger.Warn("Waiting {0}s to start BLE scanning for accessory devices to prevent being cancelled due to abuse", waitPeriod.Seconds);

        // Any earlier pending wait is cancelled before the source is replaced, so only the newest
        // wait can succeed.
        _scanGuardCancellationTokenSource?.Cancel();
        _scanGuardCancellationTokenSource = new CancellationTokenSource();
        try
        {
            await Task.Delay(waitPeriod, _scanGuardCancellationTokenSource.Token);
        }
        catch (Exception ex) when (ex is TaskCanceledException or OperationCanceledException)
        {
            Logger.Trace($"Waiting for safe scan attempt was cancelled");
            _waitingForSafeScanAttempt = false;
            return false;
        }

        Logger.Trace($"Finished waiting for safe scan attempt");
        _waitingForSafeScanAttempt = false;
        return true;
    }

    private void AddScanAttempt()
    {
        // Dropping the oldest stamp keeps exactly the five most recent, which is all the window
        // check needs.
        if (_scanAttempts.Count == SafeMaxScanAttempts)
        {
            _scanAttempts.Dequeue();
        }
        _scanAttempts.Enqueue(DateTime.UtcNow);
    }

    #region IDisposable Implementation

    /// <summary>
    /// The finalizer path calls Dispose(false), which releases nothing.
    /// </summary>
    ~AccessoryScanManagerGuardProxy()
    {
        Dispose(false);
    }

    public void Dispose()
    {
        GC.SuppressFinalize(this);
        Dispose(true);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!disposing) return;
        _scanGuardCancellationTokenSource?.Dispose();
        DetachEventHandlers();
    }

    private static void DetachEventHandlers()
    {
    }

    #endregion IDisposable Implementation
}
