/*
 * Runs one scan-then-choose cycle at a time: it scans for device pairs under a timeout, then shows
 * dialogs for the user to pick one. An AsyncLock serializes calls. A shared cancellation source
 * bounds the scan and can be extended or cancelled from outside. StopScanning always runs after a
 * scan to unsubscribe, stop the scan manager and raise ScanningStopped.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Nito.AsyncEx;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model.Managers.Scanning;
using CyveZo.App.Model.Managers.Scanning.Configuration;

namespace Gandalf.PairingFlow.Scanning
{
	public class ScanningCoordinator
	{
		private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<ScanningCoordinator>();
		public event EventHandler ScanningStarted;
		public event EventHandler ScanningStopped;

		private readonly IBleScanManager _bleScanManager;
		/// <summary>
		/// Held for the whole scan and dialog, so a second caller waits until the first has a
		/// result or has failed.
		/// </summary>
		private readonly AsyncLock _lockScanningOperation = new AsyncLock();
		private CancellationTokenSource _scanningCancellationTokenSource;

		/// <summary>
		/// Current amount of time for P4/P5 discover
		/// </summary>
		private readonly TimeSpan _noHearingAidsTimeout = TimeSpan.FromSeconds(21);
		private PairingFlowDialogManager _pairingFlowDialogManager;

		public ScanningCoordinator(IBleScanManager bleScanManager)
		{
			_bleScanManager = bleScanManager;
			_bleScanManager.Initialize(new ScanManagerConfiguration { DiscoverDeviceRssiThreshold = -128 });
		}

		public async Task<BleScanPair> ScanAndWaitForUserSelectingInstrument()
		{
			Logger.Trace(nameof(ScanAndWaitForUserSelectingInstrument));

			// Disposing the lock on return or exception releases it, so a cancelled scan does not
			// block later calls.
			using (await _lockScanningOperation.LockAsync())
			{
				var foundDevices = await StartScanForBleScanPairs();

				if (foundDevices == null)
				{
					return null;
				}

				var selectedDevicePair = await UserSelectingInstrumentsToPair(foundDevices);

				if (selectedDevicePair == null)
				{
					return null;
				}

				return selectedDevicePair;
			}
		}

		/// <summary>
		/// Not taken under the lock, so it can interrupt a cycle that another caller has in
		/// progress.
		/// </summary>
		public void CancelScanAndWaitForUserSelectingInstrument()
		{
			Logger.Trace(nameof(CancelScanAndWaitForUserSelectingInstrument));
			StopScanning();
			_pairingFlowDialogManager?.CancelDisplayPairingDialogs();
		}

		private async Task<IEnumerable<BleScanPair>> StartScanForBleScanPairs()
		{
			try
			{
				ScanningStarted?.Invoke(this, EventArgs.Empty);
				var cancellationToken = GetNewScanningCancellationToken(_noHearingAidsTimeout);

				_bleScanManager.ScanStatusChanged += BLEScanManagerScanStatusChanged;
				// The status handler is attached before searching so that a timeout extension
				// during the search is seen; the finally block removes it again.
				return await _bleScanManager.SearchForDevices(cancellationToken, true);
			}
			catch (OperationCanceledException)
			{
				Logger.Debug("Scanning was cancelled by token");
				throw;
			}
			catch(Exception exc)
			{
				Logger.Debug("Scanning exception: " + exc.StackTrace);
				throw;
			}
			finally
			{
				StopScanning();
			}
		}

		private async Task<BleScanPair> UserSelectingInstrumentsToPair(IEnumerable<BleScanPair> foundDevices)
		{
			//Dispose if existing pairing flow dialogs
			_pairingFlowDialogManager?.CancelDisplayPairingDialogs();

			_pairingFlowDialogManager = new PairingFlowDialogManager(foundDevices);
			return await _pairingFlowDialogManager.DisplayPairingDialogs();
		}

		private CancellationToken GetNewScanningCancellationToken(TimeSpan timeout)
		{
			// The source cancels itself after the timeout; assigning the field drops any earlier
			// source.
			_scanningCancellationTokenSource = new CancellationTokenSource(timeout);
			return _scanningCancellationTokenSource.Token;
		}

		private void StopScanning()
		{
			Logger.Trace(nameof(StopScanning));
			if (_scanningCancellationTokenSource?.IsCancellationRequested == false)
			{
				_scanningCancellationTokenSource.Cancel();
			}

			_bleScanManager.ScanStatusChanged -= BLEScanManagerScanStatusChanged;
			_bleScanManager.StopScanning();
			// Clearing the field makes later timeout extensions and repeated stops skip the
			// cancellation source.
			_scanningCancellationTokenSource = null;
			ScanningStopped?.Invoke(this, EventArgs.Empty);
		}

		private void BLEScanManagerScanStatusChanged(object sender, ScanningEvent e)
		{
			if (e == ScanningEvent.HiMaxPairingInitiated)
			{
				Logger.Trace("Extend the timeout to give the BLE Scan Manager time to resolve P4/P5 instruments.");
				// CancelAfter restarts the countdown from now: an event at 15 s moves the deadline
				// from 21 s to 36 s, and each further event restarts it again.
				_scanningCancellationTokenSource?.CancelAfter(_noHearingAidsTimeout);
			}
		}
	}
}
