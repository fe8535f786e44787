/*
 * Drives the pairing step that bonds the phone with the accessory that the search step stored on
 * the pairing manager as FoundDevice. Initialize fills in the title, image and button texts. The
 * primary button runs BondDevice, which either simulates pairing in demo mode or asks the device
 * for a bond within a time limit; it then adds the device and raises success, or raises failure. A
 * retry event from the failure dialog, subscribed at construction, disconnects and bonds again.
 * WillUnload marks the view model as unloading, unsubscribes, cancels the current attempt and
 * disconnects, so results that arrive late raise no flow events.
 */
using MvvmCross.Navigation;
using CyveZo.App.Accessory.Device;
using CyveZo.App.BLE;
using Gandalf.Accessory.Demo;
using Gandalf.Accessory.Pairing.Base;
using Gandalf.Accessory.Pairing.Interfaces;
using Gandalf.Accessory.Pairing.ViewControllers;
using Gandalf.Classes;
using Gandalf.Common.ViewControllers.OSCDialog;
using Gandalf.ViewModels.Common;
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Tracking.Gandalf.Events;
using CyveZo.App.Tracking;
using Gandalf.Extensions;

namespace Gandalf.Accessory.Pairing.ViewModels
{
	public class AccessoryPairingPairWithDeviceViewModel : BaseAccessoryPairingViewModel
	{
		private static readonly CyveZo.App.Common.Logging.ILogger Logger = CyveZo.App.Common.Logging.LogProvider.LogManager.GetLogger<AccessoryPairingPairWithDeviceViewModel>();
		private readonly ITracker _tracker;
		/// <summary>
		/// Set once by WillUnload and never cleared; a bond attempt that fails after that returns
		/// without raising the failure event or tracking a result.
		/// </summary>
		private bool _isUnloading;
		/// <summary>
		/// Created anew by each non-demo BondDevice call, retries included; WillUnload cancels
		/// whichever one is current, so a bond that succeeds after that throws at its cancellation
		/// check instead of adding the device.
		/// </summary>
		private CancellationTokenSource _cancellationTokenSource;

		/// <summary>
		/// Deadline for one attempt: the token source fires at 60 s, while the bond call itself is
		/// given 59 s.
		/// </summary>
		private readonly TimeSpan _pairingTimeout = TimeSpan.FromSeconds(60);

        public AccessoryPairingPairWithDeviceViewModel(IMvxNavigationService navigationService,
                                                        IAccessoryPairingManager accessoryPairingManager,
                                                        ITracker tracker,
                                                        IDemoAccessoryManager demoAccessoryManager) : base(navigationService,
                                                                                                      accessoryPairingManager,
                                                                                                      demoAccessoryManager)
        {
            _tracker = tracker ?? throw new ArgumentNullException(nameof(tracker));
            // Subscribes to the shared flow's retry event; WillUnload removes the handler through
            // Detach.
            Attach();
        }


        public async override Task Initialize()
        {
            await base.Initialize();

            // TVStreamer3 and every other type share the default branch, so only MultiMic gets its
            // own title and image.
            switch (Parameter.ActualAccessoryType)
            {
                case CyveZo.App.Accessory.Enums.AccessoryType.MultiMic:
                    NavigationBarTitleLabel.Text = new StringsIds("AccPairMic4");
                    ImagePath = "accessory_multimic_found";
                    break;
                case CyveZo.App.Accessory.Enums.AccessoryType.TVStreamer3:
                default:
                    NavigationBarTitleLabel.Text = new StringsIds("AccPairTVStreamer3");
                    ImagePath = "accessory_tvstreamer_found";
                    break;
            }

            Title.Text = new StringsIds(null, GetTitleText());
            Description.Text = new StringsIds("PairACCBodyTxt");

            PrimaryAction.Label.Text = new StringsIds("ConnectivityButtonOK");
            PrimaryActionVisible = true;

            ActivityIndicator = new ActivityIndicatorViewModel(new StringsIds("PairingACC"));
        }

        /// <summary>
        /// Builds the header by replacing the placeholder in the localized text with the found
        /// device's name; Replace swaps every occurrence, so a header holding the placeholder once
        /// and a name "Mic A" yields that header with "Mic A" in its place.
        /// </summary>
        string GetTitleText()
        {
            var accessoryTypeVariablePlaceholder = "{$accessory.name}";

            var titleUnparsed = new StringsIds("PairAccHeader");

            string accessoryName;
            if (!H.Mobile.Platform.IsIOS)
            {
                // The advertisement package is cast directly; when the cast result or its
                // LocalName is null, the device Name is used.
                accessoryName = ((BLEAdvertisementPackage)(Parameter.FoundDevice.AdvertisementPackage))?.LocalName ?? Parameter.FoundDevice.Name;
            }
            else
            {
                accessoryName = Parameter.FoundDevice.Name;
            }

            return titleUnparsed.Text.Replace(accessoryTypeVariablePlaceholder, accessoryName);
        }

		/// <summary>
		/// Hides the button for the attempt; a cancellation such as the one BondDevice throws after
		/// a successful bond on a cancelled token is only logged here.
		/// </summary>
		protected override async Task DoPrimaryCommand()
		{
			PrimaryActionVisible = false;
			try
			{
				await BondDevice();
			}
			catch (OperationCanceledException exception)
			{
				Logger.Warn(exception, "CancellationTokenSource was cancelled while pairing {0}", exception.Message);
			}
		}

		private async Task BondDevice()
		{
			Logger.Trace("BondDevice");

			if (DemoModeHelper.IsInDemoMode)
			{
				await BondDemoDevice();
				return;
			}

			_cancellationTokenSource = new CancellationTokenSource(_pairingTimeout);
            var cancellationToken = _cancellationTokenSource.Token;

			if (_accessoryPairingManager != null && _accessoryPairingManager.FoundDevice != null)
			{
				await using var registeredDisconnectionToken = cancellationToken.Register(() =>
				{
					_accessoryPairingManager.FoundDevice.Disconnect();
				});
			}

			IsProgressing = true;

			// With the 60 s limit this gives 59 s, so the bond call's own limit ends one second
			// before the token source's timer.
			var pairingTimeout = _pairingTimeout.Subtract(TimeSpan.FromSeconds(1));
			var result = await _accessoryPairingManager.FoundDevice.TryCreateBond(pairingTimeout);

			var bondingSucceeded = result == BLEBondState.Bonded;
			if (bondingSucceeded)
			{
				Logger.Info("Bonding succeeded");

				// Also trips once the 60 s timer has fired; the exception skips AddDevice, the
				// success event and tracking, and DoPrimaryCommand catches it.
				cancellationToken.ThrowIfCancellationRequested(); // The user pressed the back button while waiting to pair

				_accessoryPairingManager.AccessoryManager.AddDevice(_accessoryPairingManager.FoundDevice);
				IsProgressing = false;
				_accessoryPairingManager.FlowNavigationEvents.RaisePairingMobilePhoneWithAccessorySucceeded();

				_tracker.GetEvent<IAccessoryPhonePairingEvent>().AccessoryPhonePairingResult(Parameter.ActualAccessoryType, Tracking.Gandalf.Enums.AccessoryPairingState.Succeeded);
			}
			else
			{
				Logger.Info("Bonding failed. Bonding State: {0}", result.ToString());
				IsProgressing = false;
				// Set by WillUnload; returning here keeps a closed screen from raising the failure
				// event or tracking a failed result.
				if (_isUnloading)
				{
					return;
				}
				_accessoryPairingManager.FlowNavigationEvents.RaisePairingMobilePhoneWithAccessoryFailed();

				_tracker.GetEvent<IAccessoryPhonePairingEvent>().AccessoryPhonePairingResult(Parameter.ActualAccessoryType, Tracking.Gandalf.Enums.AccessoryPairingState.Failed);
			}
		}

		/// <summary>
		/// Used in demo mode instead of bonding: after a 2 s pause it stores the found device,
		/// hands it to the demo manager and raises success, with no cancellation and no tracking
		/// event.
		/// </summary>
		private async Task BondDemoDevice()
		{
			IsProgressing = true;
			await Task.Delay(2000);
			_accessoryPairingManager.AccessoryManager.AddDevice(_accessoryPairingManager.FoundDevice);
			_demoAccessoryManager.MagicPairDemoDevice(_accessoryPairingManager.FoundDevice);
			IsProgressing = false;
			_accessoryPairingManager.FlowNavigationEvents.RaisePairingMobilePhoneWithAccessorySucceeded();
		}

		/// <summary>
		/// The flag is set before cancelling, so an attempt that fails from now on skips the
		/// failure event, and one that succeeds throws at its cancellation check.
		/// </summary>
		public override void WillUnload()
		{
			base.WillUnload();
			_isUnloading = true;
			Detach();
			_cancellationTokenSource?.Cancel();

            _accessoryPairingManager.FoundDevice.Disconnect();
		}

		private void Attach()
		{
            _accessoryPairingManager.FlowNavigationEvents.PairingFailedDialog_Retry += FlowNavigationEvents_PairingFailedDialog_Retry;
		}

		private void Detach()
		{
			_accessoryPairingManager.FlowNavigationEvents.PairingFailedDialog_Retry -= FlowNavigationEvents_PairingFailedDialog_Retry;
		}

		/// <summary>
		/// Event handlers return void, so the retry task is not awaited and is handed to
		/// FireAndForgetSafeAsync instead.
		/// </summary>
		private void FlowNavigationEvents_PairingFailedDialog_Retry(object sender, EventArgs e)
		{
            // The disconnect is awaited before the new bond begins.
            RetryBondAsync().FireAndForgetSafeAsync();
		}

		private async Task RetryBondAsync()
		{
			await _accessoryPairingManager.FoundDevice.Disconnect();
			await BondDevice();
		}

		private async Task<bool> ReadSettingsToGetDeviceNameAsync()
		{
            var (readingSucceeded, _) = await _accessoryPairingManager.FoundDevice.GetSettings();
			if (readingSucceeded)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
    }
}
