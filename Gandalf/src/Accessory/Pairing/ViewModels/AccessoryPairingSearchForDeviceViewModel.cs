/*
 * Runs the search step of accessory pairing. The primary button or a "search again" event scans
 * for accessories of the type chosen earlier, picks the best eligible one and stores it on the
 * pairing manager as FoundDevice. A scan lasts at most 30 s, and device-found callbacks are
 * ignored for the first 3 s; after that, a callback that sees an eligible device in the list
 * cancels the timeout token to end the scan early. Eligible means bondable, of the selected type
 * and not already stored, and the strongest signal wins. The result goes out as a shared flow
 * event: success, timed out, or an error when the hearing system is not fully connected.
 */
using Gandalf.Accessory.Demo;
using Gandalf.Accessory.Pairing.Base;
using Gandalf.Accessory.Pairing.ErrorDetection;
using Gandalf.Accessory.Pairing.Interfaces;
using Gandalf.Classes;
using Gandalf.Common.ViewControllers.OSCDialog;
using Gandalf.ViewModels.Common;
using MvvmCross.Navigation;
using CyveZo.App.Accessory.Device;
using CyveZo.App.Accessory.Scanning;
using CyveZo.App.Model;
using CyveZo.App.Model.Audiograms;
using System;
using System.Linq;
using System.Threading.Tasks;
using Gandalf.Extensions;
using CyveZo.App.Common.Logging;
using MvvmCross;

namespace Gandalf.Accessory.Pairing.ViewModels
{
	public class AccessoryPairingSearchForDeviceViewModel : BaseAccessoryPairingFlowStepsViewModel
	{
		private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<AccessoryPairingSearchForDeviceViewModel>();
		/// <summary>
		/// Upper limit for one scan; the token source built from it is passed to StartScanning and
		/// is also cancelled early by OnDeviceFound.
		/// </summary>
		private readonly TimeSpan ScanTimeOut = TimeSpan.FromSeconds(30);
		/// <summary>
		/// Callbacks before this time are ignored, so devices seen during the first 3 s still
		/// compete on signal strength when the choice is made.
		/// </summary>
		private readonly TimeSpan ScanMinimumDuration = TimeSpan.FromSeconds(3);
		private readonly IHearingModel _hearingModel;
		private readonly IAccessoryScanManager _accessoryScanManager;
		/// <summary>
		/// Both sources are recreated on every non-demo search, so a repeated search starts both
		/// timers from zero.
		/// </summary>
		private System.Threading.CancellationTokenSource _scanTimeoutCancellationTokenSource;
		private System.Threading.CancellationTokenSource _scanMinimumDurationCancellationTokenSource;
		/// <summary>
		/// Set by WillUnload; it stops ProcessSearchResult from raising any event once the screen
		/// is closing.
		/// </summary>
		private bool _isUnloading;

		public AccessoryPairingSearchForDeviceViewModel(IMvxNavigationService navigationService,
														IAccessoryPairingManager accessoryPairingManager,
														IDemoAccessoryManager demoAccessoryManager,
														IHearingModel hearingModel,
														IAccessoryScanManager accessoryScanManager) : base(navigationService, accessoryPairingManager, demoAccessoryManager)
		{
			_hearingModel = hearingModel;
			_accessoryScanManager = accessoryScanManager ?? throw new ArgumentNullException(nameof(accessoryScanManager));
			// Subscribes to the search-again event; Detach in WillUnload removes it.
			Attach();
		}


		public async override Task Initialize()
		{
			await base.Initialize();

			// Unlike the pairing step, which falls back to TVStreamer3 for other types, any type
			// besides these two throws here.
			switch (Parameter.SelectedAccessoryType)
			{
				case CyveZo.App.Accessory.Enums.AccessoryType.MultiMic:
					NavigationBarTitleLabel.Text = new StringsIds("AccPairMic4");
					ImagePath = "accessory_multimic_pairing_mode";

					Steps = new System.Collections.ObjectModel.ObservableCollection<StepModel>
					{
						StepModel.CreateStepModelWithImage(imageSource: "accessory_multimic_onoff", text: new StringsIds("AccTurnOnMic4")),
						StepModel.CreateStepModelWithImage(imageSource: "accessory_led", text: new StringsIds("AccPairButtonMic4"))
					};
					break;
				case CyveZo.App.Accessory.Enums.AccessoryType.TVStreamer3:
					NavigationBarTitleLabel.Text = new StringsIds("AccPairTVStreamer3");
					ImagePath = "accessory_tvstreamer_pairing_mode";

					// The TV streamer's first step reuses the multimic on/off image.
					Steps = new System.Collections.ObjectModel.ObservableCollection<StepModel>
					{
						StepModel.CreateStepModelWithImage(imageSource: "accessory_multimic_onoff", text: new StringsIds("AccTurnOnTV4")),
						StepModel.CreateStepModelWithImage(imageSource: "accessory_led", text: new StringsIds("AccPairButtonTV4"))
					};
					break;
				default:
					throw new ArgumentException($"Unsupported {nameof(Parameter.SelectedAccessoryType)}: {Parameter.SelectedAccessoryType}");
			}

			PrimaryAction.Label.Text = new StringsIds("CompatibilityButtonSearch");
			PrimaryActionVisible = true;

			ActivityIndicator = new ActivityIndicatorViewModel(new StringsIds("ConnectingACC"));
		}

		/// <summary>
		/// Starts the search without awaiting it and returns a completed task at once, so the
		/// command ends while scanning continues.
		/// </summary>
		protected override Task DoPrimaryCommand()
		{
			SearchForDevice().FireAndForgetSafeAsync();
			return Task.CompletedTask;
		}

		private async Task SearchForDevice()
		{
			Logger.Trace("SearchForDevice");

			// The button is hidden and progress shown on both the demo and the scanning path;
			// FindDemoDevice or ProcessSearchResult then reports the outcome.
			PrimaryActionVisible = false;
			IsProgressing = true;

			if (DemoModeHelper.IsInDemoMode)
			{
				await FindDemoDevice();
				return;
			}

			_scanTimeoutCancellationTokenSource = new System.Threading.CancellationTokenSource(ScanTimeOut);
			_scanMinimumDurationCancellationTokenSource = new System.Threading.CancellationTokenSource(ScanMinimumDuration);

			// When the hearing system is not fully connected, no scan runs and ProcessSearchResult
			// reports the disconnected error.
			if (_hearingModel.CurrentHearingSystem.HearingSystemFullyConnected())
			{
				// The handler is attached only around StartScanning and removed once its await
				// returns.
				_accessoryScanManager.OnDeviceFound += OnDeviceFound;

				_accessoryScanManager.StopScanning();
				// This is the same source that OnDeviceFound cancels once an eligible device is
				// present after the minimum duration.
				await _accessoryScanManager.StartScanning(_scanTimeoutCancellationTokenSource, forceScanningOverSCA: false);

				_accessoryScanManager.OnDeviceFound -= OnDeviceFound;
			}

			IsProgressing = false;
			ProcessSearchResult();
		}


		/// <summary>
		/// Demo path: waits 2 s, then takes the first unpaired demo device of the selected type; if
		/// none is left, the search counts as timed out.
		/// </summary>
		private async Task FindDemoDevice()
		{
			await Task.Delay(2000);

			IsProgressing = false;

			var device = _demoAccessoryManager.GetFirstAvailableUnpairedDemoBleDevice(Parameter.SelectedAccessoryType);

			if (device == null)
			{
				_accessoryPairingManager.FlowNavigationEvents.RaiseSearchForAccessory_TimedOut();
				return;
			}

			var advertisementPackage = _demoAccessoryManager.GetDemoAccessoryAdvertisementPackage(Parameter.SelectedAccessoryType, device);

			// The last argument is true here and false for scanned devices in ProcessSearchResult.
			_accessoryPairingManager.FoundDevice = AccessoryDeviceFactory.CreateAccessoryDevice(null, device, advertisementPackage, true);
			_accessoryPairingManager.FlowNavigationEvents.RaiseSearchForAccessorySucceeded(_accessoryPairingManager.FoundDevice);
		}

		/// <summary>
		/// Called for each device the scan reports; it ignores the device passed in and
		/// re-evaluates the whole found list.
		/// </summary>
		private void OnDeviceFound(object sender, ScanningDeviceEventArgs e)
		{
			if (!_scanMinimumDurationCancellationTokenSource.IsCancellationRequested)
			{
				// Keep scanning while we haven't completed the minimum scan duration
				return;
			}

			var eligibleDevice = GetEligibleDevice();
			if (eligibleDevice != null)
			{
				// The minimum scan duration has completed and we found at least one device.
				// Cancel the timeout cancellation to initiate early exit from ongoing scanning
				_scanTimeoutCancellationTokenSource?.Cancel();
			}
		}

		/// <summary>
		/// The disconnection check comes before the empty-result check, so a disconnected hearing
		/// system is reported as an error even when eligible devices were found.
		/// </summary>
		private void ProcessSearchResult()
		{
			if (_isUnloading)
			{
				// If the back button has been tapped then don't do anything
				return;
			}

			var eligibleDevice = GetEligibleDevice();

			LogScanResults();

			if (!_hearingModel.CurrentHearingSystem.HearingSystemFullyConnected())
			{
				// The flag is OR-ed in, which keeps any flags already set, before the error is
				// raised.
				_accessoryPairingManager.ErrorReporter.ErrorFlags |= AccessoryPairingFlowErrorReporterFlags.HIsDisconnected;
				_accessoryPairingManager.ErrorReporter.RaiseError(AccessoryPairingFlowError.FailedHIsDisconnected);
				return;
			}

			if (eligibleDevice == null)
			{
				Logger.Trace("No eligible devices found");
				_accessoryPairingManager.FlowNavigationEvents.RaiseSearchForAccessory_TimedOut();
				return;
			}

			Logger.Trace("Found eligible device: {0}", eligibleDevice.Uuid);
			_accessoryPairingManager.FoundDevice = AccessoryDeviceFactory.CreateAccessoryDevice(null, eligibleDevice.Device, eligibleDevice.AdvertisementPackage, false);
			_accessoryPairingManager.FlowNavigationEvents.RaiseSearchForAccessorySucceeded(_accessoryPairingManager.FoundDevice);
		}

		/// <summary>
		/// Example: eligible items with Rssi -70 and -55 give the -55 one; an empty or wholly
		/// ineligible list gives null.
		/// </summary>
		private AccessoryScanItem GetEligibleDevice()
		{
			return _accessoryScanManager.FoundDevices
										.Where((x) => IsEligible(x))
										.OrderByDescending(x => x.Rssi)
										.FirstOrDefault();
		}

		/// <summary>
		/// Checks run in the order bondable, type, stored, so the accessory manager lookup in
		/// IsStored only runs for bondable items of the right type.
		/// </summary>
		private bool IsEligible(AccessoryScanItem item)
		{
			if (!IsBondable(item))
			{
				return false;
			}
			if (!IsCorrectAccessoryType(item))
			{
				return false;
			}
			if (IsStored(item))
			{
				return false;
			}
			return true;
		}


		private bool IsBondable(AccessoryScanItem item)
		{
			return item.AdvertisementPackage.IsBondable;
		}

		private bool IsCorrectAccessoryType(AccessoryScanItem item)
		{
			return item.AdvertisementPackage.AccessoryType.Equals(Parameter.SelectedAccessoryType);
		}

		private bool IsStored(AccessoryScanItem item)
		{
			// A device the accessory manager already holds under this Uuid is excluded, so an
			// accessory that is already paired is not offered again.
			return _accessoryPairingManager.AccessoryManager.GetDevice(item.Uuid) != null;
		}

		/// <summary>
		/// Writes 60-character dashed separators and one block per found device, numbered from 1 in
		/// descending Rssi order; when FoundDevices is null, the count logs as 0 and the loop body
		/// never runs.
		/// </summary>
		private void LogScanResults()
		{
			Logger.Info(new string('-', 60));
			Logger.Info("Found {0} devices during scanning", _accessoryScanManager.FoundDevices?.Count ?? 0);

			for (int i = 0; i < _accessoryScanManager.FoundDevices?.Count; i++)
			{
				// Re-sorts on every pass so that index i follows the same Rssi order as the
				// numbering.
				var item = _accessoryScanManager.FoundDevices.OrderByDescending(x => x.Rssi).ToList()[i];

				Logger.Info(new string('-', 60));
				Logger.Info("#{0}: {1}", i + 1, item.Name);
				Logger.Info("  {0}: {1}", nameof(item.AdvertisementPackage.AccessoryType), item.AdvertisementPackage.AccessoryType);
				Logger.Info("  {0}: {1}", nameof(item.AdvertisementPackage.AccessoryFirmwareVersion), item.AdvertisementPackage.AccessoryFirmwareVersion);
				Logger.Info("  {0}: {1}", nameof(IsEligible), IsEligible(item));
				Logger.Info("  {0}: {1}", nameof(IsBondable), IsBondable(item));
				Logger.Info("  {0}: {1}", nameof(IsStored), IsStored(item));
				Logger.Info("  {0}: {1}", nameof(item.Uuid), item.Uuid);
				Logger.Info("  {0}: {1}", nameof(item.Rssi), item.Rssi);
			}

			Logger.Info(new string('-', 60));
		}

		/// <summary>
		/// The flag is set and scanning stopped before the base call, so any search that reaches
		/// ProcessSearchResult after this point raises nothing.
		/// </summary>
		public override void WillUnload()
		{
			_isUnloading = true;
			_accessoryScanManager.StopScanning();

			base.WillUnload();
			Detach();
		}

		private void Attach()
		{
			_accessoryPairingManager.FlowNavigationEvents.CouldNotBeFoundDialog_SearchAgain += FlowNavigationEvents_CouldNotBeFoundDialog_SearchAgain;
		}

		private void Detach()
		{
			_accessoryPairingManager.FlowNavigationEvents.CouldNotBeFoundDialog_SearchAgain -= FlowNavigationEvents_CouldNotBeFoundDialog_SearchAgain;
		}

		/// <summary>
		/// Restarts the whole search, with fresh timers, without awaiting it.
		/// </summary>
		private void FlowNavigationEvents_CouldNotBeFoundDialog_SearchAgain(object sender, EventArgs e)
		{
			SearchForDevice().FireAndForgetSafeAsync();
		}
	}
}
