/*
 * Runs a BLE scan and turns what was heard into left and right pairs. A search clears earlier
 * finds and starts scanning. It then waits until the first device above the RSSI threshold arrives
 * through OnDeviceFound, optionally lets more arrive for a settle time, and builds pairs from the
 * collected items. Scanning always stops on exit. Outside a device, a demo pair built from the
 * live system is returned at once. _found and _firstFound are shared between the callback and the
 * search, so access goes through _lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CyveZo.App.BLE;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model.Managers.Scanning.Configuration;

namespace CyveZo.App.Model.Managers.Scanning
{
	/// <summary>
	/// Scans through the BLE manager. Instruments that share a network id are the two sides of
	/// one hearing system; an instrument that names another network but whose partner was not
	/// heard makes an incomplete pair.
	/// </summary>
	public class BleScanManager : IBleScanManager
	{
		private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<BleScanManager>();

		private readonly IBLEManager _bleManager;
		private readonly IHearingModel _hearingModel;
		private readonly object _lock = new object();
		/// <summary>
		/// Keyed by device UUID, so repeated advertisements from one device replace its entry
		/// instead of adding another.
		/// </summary>
		private readonly Dictionary<Guid, BleScanHiItem> _found = new Dictionary<Guid, BleScanHiItem>();
		private ScanManagerConfiguration _configuration = new ScanManagerConfiguration();
		/// <summary>
		/// Completes when the first qualifying device is heard, and each search replaces it with a
		/// fresh one.
		/// </summary>
		private TaskCompletionSource<bool> _firstFound;

		public BleScanManager(IBLEManager bleManager, IHearingModel hearingModel)
		{
			_bleManager = bleManager ?? throw new ArgumentNullException(nameof(bleManager));
			_hearingModel = hearingModel;
		}

		public event EventHandler<ScanningEvent> ScanStatusChanged;

		public void Initialize(ScanManagerConfiguration configuration)
		{
			_configuration = configuration ?? new ScanManagerConfiguration();
		}

		public async Task<IEnumerable<BleScanPair>> SearchForDevices(CancellationToken cancellationToken, bool returnWhenFound)
		{
			// Only a HearingModel that is not running on a device takes the demo path. Any other
			// model, or a null one, goes through the real scan.
			if (_hearingModel is HearingModel { RunningInDevice: false } model)
			{
				return HearDemoInstruments(model);
			}

			TaskCompletionSource<bool> firstFound;
			lock (_lock)
			{
				_found.Clear();
				// RunContinuationsAsynchronously keeps the awaiting search from resuming inline
				// inside OnDeviceFound when TrySetResult is called there.
				firstFound = _firstFound = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
			}

			_bleManager.StartScanning(OnDeviceFound, new List<Guid>());
			ScanStatusChanged?.Invoke(this, ScanningEvent.ScanStarted);

			try
			{
				// Cancelling before anything is found cancels firstFound. The await then throws,
				// and the catch filter below lets that exception reach the caller.
				using (cancellationToken.Register(() => firstFound.TrySetCanceled()))
				{
					try
					{
						await firstFound.Task.ConfigureAwait(false);
						if (returnWhenFound)
						{
							// With returnWhenFound, scanning continues for SettleTime after the
							// first find so more devices and partner sides can be heard. Otherwise
							// it runs until the token is cancelled.
							await Task.Delay(_configuration.SettleTime, cancellationToken).ConfigureAwait(false);
						}
						else
						{
							await Task.Delay(Timeout.Infinite, cancellationToken).ConfigureAwait(false);
						}
					}
					catch (OperationCanceledException) when (HasFound())
					{
						// The time ran out after something was found: that is the result.
					}
				}

				// Reached after the settle time, or after a cancellation once something was found.
				// A cancellation with nothing found leaves through the exception instead.
				return BuildPairs();
			}
			finally
			{
				// Runs on every exit, including cancellation and exceptions, so the BLE scan never
				// outlives the search.
				StopScanning();
			}
		}

		public void StopScanning()
		{
			// The IsScanning check makes repeated calls do nothing and raises ScanStopped only
			// when a scan was actually stopped.
			if (_bleManager.IsScanning)
			{
				_bleManager.StopScanning();
				ScanStatusChanged?.Invoke(this, ScanningEvent.ScanStopped);
			}
		}

		/// <summary>
		/// Without a device the demo instruments, the live system's own, are within reach: they are
		/// heard at once, as the one hearing system the demo configuration describes.
		/// </summary>
		private List<BleScanPair> HearDemoInstruments(HearingModel model)
		{
			ScanStatusChanged?.Invoke(this, ScanningEvent.ScanStarted);
			var configuration = model.DemoHearingSystemConfiguration;
			// A Right configuration leaves the left slot null and a Left configuration leaves the
			// right slot null. Any other configuration fills both slots from the live system's
			// instruments.
			var pair = new BleScanPair
			{
				LeftHearingInstrument = configuration == HearingSystemConfiguration.Right ? null : new DemoBleScanHiItem(model.LiveHearingSystem.Left),
				RightHearingInstrument = configuration == HearingSystemConfiguration.Left ? null : new DemoBleScanHiItem(model.LiveHearingSystem.Right),
			};
			ScanStatusChanged?.Invoke(this, ScanningEvent.HiFound);
			return new List<BleScanPair> { pair };
		}

		private bool HasFound()
		{
			lock (_lock)
			{
				return _found.Count > 0;
			}
		}

		private void OnDeviceFound(IBLEDevice device, BLEAdvertisementPackage advertisementPackage, int rssi)
		{
			// Null devices and weak signals are ignored. For example, with a threshold of -70, a
			// reading of -80 dBm is dropped and -60 dBm is kept.
			if (device == null || rssi < _configuration.DiscoverDeviceRssiThreshold)
			{
				return;
			}

			var hiPackage = new HIAdvertisementPackage(advertisementPackage);
			TaskCompletionSource<bool> firstFound;
			lock (_lock)
			{
				_found[device.UUID] = new BleScanHiItem(device, hiPackage, rssi);
				// The completion source is read under the lock but completed outside it.
				// TrySetResult turns every find after the first into a no-op.
				firstFound = _firstFound;
			}

			Logger.Trace("Found hearing instrument {0} ({1} dBm)", device.UUID, rssi);
			ScanStatusChanged?.Invoke(this, ScanningEvent.HiFound);
			firstFound?.TrySetResult(true);
		}

		private List<BleScanPair> BuildPairs()
		{
			List<BleScanHiItem> items;
			lock (_lock)
			{
				// Strongest signal first, so the best-heard instruments choose their partners
				// before weaker ones do.
				items = _found.Values.OrderByDescending(i => i.Rssi).ToList();
			}

			var pairs = new List<BleScanPair>();
			var used = new HashSet<BleScanHiItem>();
			foreach (var item in items)
			{
				// Skips items already taken as another item's partner.
				if (!used.Add(item))
				{
					continue;
				}

				var package = item.AdvertisementPackage;
				// A partner must be on the other side and mirror the network ids. For example, an
				// item with own id 5 and other id 7 matches an item with own id 7 and other id 5.
				var partner = items.FirstOrDefault(other => !used.Contains(other)
					&& other.Side != item.Side
					&& package != null && other.AdvertisementPackage != null
					&& other.AdvertisementPackage.OwnNetworkId == package.OtherNetworkId
					&& other.AdvertisementPackage.OtherNetworkId == package.OwnNetworkId);
				if (partner != null)
				{
					used.Add(partner);
				}

				// A binaural instrument names a partner network; when that partner was not heard the
				// pair is incomplete.
				var binaural = partner != null || (package != null && package.OtherNetworkId != 0 && package.OtherNetworkId != package.OwnNetworkId);
				// Example: an item with own id 5, other id 7 and no partner heard gets an
				// incomplete item for the opposite side. With other id 0 or 5, the opposite slot
				// stays null.
				var other = partner ?? (binaural ? new InCompleteBleScanHiItem(item.Side == HearingInstrumentSide.Left ? HearingInstrumentSide.Right : HearingInstrumentSide.Left) : null);

				// The found item always takes its own side's slot, and the partner or placeholder
				// takes the other.
				pairs.Add(item.Side == HearingInstrumentSide.Left
					? new BleScanPair { LeftHearingInstrument = item, RightHearingInstrument = other }
					: new BleScanPair { LeftHearingInstrument = other, RightHearingInstrument = item });
			}

			return pairs;
		}
	}
}
