/*
 * Decides which pairing-flow screen comes next. StartAsync initializes the base navigation,
 * enables the exit button and opens the first screen, which depends on whether hearing aids are
 * already listed in MFi settings. After that, progress is driven by events: user actions from the
 * shared navigation events object and trusted-bond phase changes from the connection manager each
 * map to a target view model. Every navigation carries the current view model parameters from the
 * owner's user data. ShowError maps an error value to an error screen, and Completed tells
 * listeners that the user finished the flow.
 */
using System;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.Managers.FlowNavigationManager;
using Gandalf.PairingFlow.ErrorDetection;
using Gandalf.PairingFlow.Interfaces;
using Gandalf.PairingFlow.ViewModels;
using Gandalf.PairingFlow.ViewModels.Errors;
using H.Mobile;
using Gandalf.ViewModels;
using Gandalf.ViewModels.Common;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;
using CyveZo.XPlatform.BleIdentifier;

namespace Gandalf.PairingFlow
{

    /// <summary>
    /// AttachFlowNavigationEvents and DetachFlowNavigationEvents are overrides of the base manager,
    /// and they add and remove the same eight handlers as a matched pair.
    /// </summary>
    public class PairingFlowNavigationManager : BaseFlowNavigationManager<PairingFlowViewModelParameters>, IDisposable
    {
        private static readonly ILogger Logger = CyveZo.App.Common.Logging.LogProvider.LogManager.GetLogger<PairingFlowNavigationManager>();

        /// <summary>
        /// Raised only when the user continues past the pairing-completed screen.
        /// </summary>
        public event EventHandler Completed;

        private bool _exitButtonIsEnabled;
        /// <summary>
        /// Gates ExitButtonTapped and is copied into each screen's right navigation bar visibility
        /// when that screen initializes. The setter ignores an unchanged value, so the trace line
        /// logs only real changes.
        /// </summary>
        public bool ExitButtonIsEnabled
        {
            get { return _exitButtonIsEnabled; }
            set
            {
                if (value == _exitButtonIsEnabled) return;

                _exitButtonIsEnabled = value;
                Logger.Trace($"ExitButtonIsEnabled set to {_exitButtonIsEnabled}");
            }
        }

        /// <summary>
        /// Supplies the user data whose parameters go with each navigation, the ShouldScan and
        /// IsCreatingTrustedBond flags, and the events the exit dialog raises.
        /// </summary>
        private readonly IPairingFlowManager _owner;
        private readonly IPairingFlowNavigationEvents _flowNavigationEvents;
        private readonly IConnectionManager _connectionManager;
        private readonly IPairingFlowAppLauncher _appLauncher;
        private readonly IPairingFlowHelperFunctions _pairingFlowHelperFunctions;

        /// <summary>
        /// The navigation service and presenter go to the base class; every other dependency is
        /// rejected here when null.
        /// </summary>
        public PairingFlowNavigationManager(IPairingFlowManager owner, IPairingFlowNavigationEvents flowNavigationEvents, IMvxNavigationService navigationService, IGNPresenter presenter, IConnectionManager connectionManager, IPairingFlowAppLauncher appLauncher, IPairingFlowHelperFunctions pairingFlowHelperFunctions) : base(navigationService, presenter)
        {
            _owner = owner ?? throw new ArgumentNullException(nameof(owner));
            _flowNavigationEvents = flowNavigationEvents ?? throw new ArgumentNullException(nameof(flowNavigationEvents));
            _connectionManager = connectionManager ?? throw new ArgumentNullException(nameof(connectionManager));
            _appLauncher = appLauncher ?? throw new ArgumentNullException(nameof(appLauncher));
            _pairingFlowHelperFunctions = pairingFlowHelperFunctions ?? throw new ArgumentNullException(nameof(pairingFlowHelperFunctions));
        }

        protected override void AttachFlowNavigationEvents()
        {
            Logger.Trace(nameof(AttachFlowNavigationEvents));

            _flowNavigationEvents.UserDidSelectHearingInstrumentType += FlowNavigationEvents_UserDidSelectHearingInstrumentType;
            _flowNavigationEvents.UserTappedContinueToRestartHearingInstrumentsStep1 += FlowNavigationEvents_UserTappedContinueToRestartHearingInstrumentsStep1;
            _flowNavigationEvents.UserTappedContinueToRestartHearingInstrumentsStep2 += FlowNavigationEvents_UserTappedContinueToRestartHearingInstrumentsStep2;
            _flowNavigationEvents.UserTappedContinueToUseHearingAidsPairedInMFiSettings += FlowNavigationEvents_UserTappedContinueToUseHearingAidsPairedInMFiSettings;
            _flowNavigationEvents.UserTappedContinueToCreateTrustedBond += FlowNavigationEvents_UserTappedContinueToCreateTrustedBond;
            _flowNavigationEvents.UserDidSelectHearingAidsFromScanResult += FlowNavigationEvents_UserDidSelectHearingAidsFromScanResult;
            _flowNavigationEvents.UserTappedContinueToPairingCompleted += FlowNavigationEvents_UserTappedContinueToPairingCompleted;

            // Bond phase changes can move the flow forward without any user tap.
            _connectionManager.TrustedBondPhaseChanged += ConnectionManager_TrustedBondPhaseChangedAsync;
        }

        /// <summary>
        /// Must mirror AttachFlowNavigationEvents exactly. A handler left subscribed would keep
        /// navigating after the flow detaches, and attaching again would then add a second copy of
        /// it.
        /// </summary>
        protected override void DetachFlowNavigationEvents()
        {
            Logger.Trace(nameof(DetachFlowNavigationEvents));

            _flowNavigationEvents.UserDidSelectHearingInstrumentType -= FlowNavigationEvents_UserDidSelectHearingInstrumentType;
            _flowNavigationEvents.UserTappedContinueToRestartHearingInstrumentsStep1 -= FlowNavigationEvents_UserTappedContinueToRestartHearingInstrumentsStep1;
            _flowNavigationEvents.UserTappedContinueToRestartHearingInstrumentsStep2 -= FlowNavigationEvents_UserTappedContinueToRestartHearingInstrumentsStep2;
            _flowNavigationEvents.UserTappedContinueToUseHearingAidsPairedInMFiSettings -= FlowNavigationEvents_UserTappedContinueToUseHearingAidsPairedInMFiSettings;
            _flowNavigationEvents.UserTappedContinueToCreateTrustedBond -= FlowNavigationEvents_UserTappedContinueToCreateTrustedBond;
            _flowNavigationEvents.UserDidSelectHearingAidsFromScanResult -= FlowNavigationEvents_UserDidSelectHearingAidsFromScanResult;
            _flowNavigationEvents.UserTappedContinueToPairingCompleted -= FlowNavigationEvents_UserTappedContinueToPairingCompleted;

            _connectionManager.TrustedBondPhaseChanged -= ConnectionManager_TrustedBondPhaseChangedAsync;
        }

        /// <summary>
        /// Taps are ignored while the exit button is disabled.
        /// </summary>
        public void ExitButtonTapped()
        {
            if (ExitButtonIsEnabled)
            {
                ShowExitPairingFlowDialog();
            }
        }

        /// <summary>
        /// Cancel does nothing. Exit raises UserRequestedExitPairingFlow on the owner's events
        /// object, so the flow is left only after the user confirms.
        /// </summary>
        private void ShowExitPairingFlowDialog()
        {
            var doNothingCommand = new MvxCommand(CommonNavigationActions.DoNothing);
            var exitCommand = new MvxCommand(() =>
            {
                _owner.FlowNavigationEvents.RaiseUserRequestedExitPairingFlow();
            });

            var dialogButtons = new System.Collections.Generic.List<DialogButtonViewModel>()
            {
                DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("CompatibilityButtonCancel"), doNothingCommand),
                DialogViewModelInitArguments.CreateBoldButton(new StringsIds("ConsentPopupToolbarItemExit"), exitCommand)
            };

            DialogViewModel.ShowDialog(new StringsIds("GCLocationPermissionExitButtonLabel", Resources.Strings.GCLocationPermissionExitButtonLabel + "?"), new StringsIds("GCConnectingBodyExit"), dialogButtons, UITestIDs.DialogBoxDemoMode);
        }

        /// <summary>
        /// Reads the parameters at call time, so a change made just before a call, such as a stored
        /// instrument type, reaches the new screen. The back button is off unless the caller asks
        /// for it.
        /// </summary>
        private async Task NavigateAsync(Type viewModelType, bool backButtonIsEnabled = false) 
        {
            await NavigateAsync(new FlowNavigationParameters<PairingFlowViewModelParameters>(viewModelType, backButtonIsEnabled, _owner.PairingFlowUserData.ViewModelParameters));
        }

        public async Task StartAsync()
        {
            Logger.Trace($"{nameof(StartAsync)}, AnyHearingAidsInMFiSettings = {_pairingFlowHelperFunctions.AnyHearingAidsInMFiSettings}");
            // Base initialization runs before any navigation.
            Initialize();

            ExitButtonIsEnabled = true;

            // Cleared on each start, so an earlier rejection of the suggested app does not carry
            // into this run.
            _pairingFlowHelperFunctions.RestartSuggestedAppRejectedSetting();

           // Aids already paired in MFi settings start on the MFi screen. Otherwise the user first
           // picks an instrument type.
           if (_pairingFlowHelperFunctions.AnyHearingAidsInMFiSettings)
           {
                await NavigateAsync(typeof(PairingFlowMfiViewModel));
           }
           else
           {
                await NavigateAsync(typeof(PairingFlowSelectHearingInstrumentTypeViewModel));
           }                           
        }

        /// <summary>
        /// Phases other than the two handled here are ignored.
        /// </summary>
        private async void ConnectionManager_TrustedBondPhaseChangedAsync(ConnectionManagerTrustedBondPhase trustedBondPhase)
        {
            switch (trustedBondPhase)
            {
                case ConnectionManagerTrustedBondPhase.DataflowOngoing:          
                    // The type is derived from the connected system before navigating so that the
                    // secured-connection screen receives it. For example, a non-rechargeable
                    // system becomes Replaceable.
                    _owner.PairingFlowUserData.ViewModelParameters.SetHearingInstrumentType(_connectionManager.HearingSystemDescriptor.IsRechargeableSupported, _connectionManager.HearingSystemDescriptor.FormFactor);
                    await NavigateAsync(typeof(PairingFlowConnectionSecuredViewModel));
                    break;

                case ConnectionManagerTrustedBondPhase.TrustedBondingFailed:
                    await NavigateAsync(typeof(PairingFlowDownloadHearingInstrumentViewModel));
                    break;
            }
        }       

        /// <summary>
        /// Stores the user's choice first, then opens restart step 1 with back enabled so the user
        /// can change the choice.
        /// </summary>
        private async void FlowNavigationEvents_UserDidSelectHearingInstrumentType(object sender, PairingFlowHearingInstrumentType e)
        {            
            _owner.PairingFlowUserData.ViewModelParameters.HearingInstrumentType = e;

            await NavigateAsync(typeof(PairingFlowRestartHearingInstrumentsStep1ViewModel), true);
        }

        private async void FlowNavigationEvents_UserTappedContinueToRestartHearingInstrumentsStep1(object sender, EventArgs e)
        {
            await NavigateAsync(typeof(PairingFlowRestartHearingInstrumentsStep2ViewModel), true);
        }

        /// <summary>
        /// Goes to the connect screen only when the owner is neither scanning nor creating a
        /// trusted bond.
        /// </summary>
        private async void FlowNavigationEvents_UserTappedContinueToRestartHearingInstrumentsStep2(object sender, EventArgs e)
        {
            if (!_owner.ShouldScan && !_owner.IsCreatingTrustedBond)
            {
                await NavigateAsync(typeof(PairingFlowConnectHearingInstrumentViewModel));
            }

            // else - we wait for a new trust phase changed event from the model
        }
     
        /// <summary>
        /// If every MFi device is connected, the flow skips to the connect screen. Otherwise it
        /// falls back to the type selection screen, with back enabled.
        /// </summary>
        private async void FlowNavigationEvents_UserTappedContinueToUseHearingAidsPairedInMFiSettings(object sender, EventArgs e)
        {

            var result = await _pairingFlowHelperFunctions.AllMFiDevicesAreConnectedAsync();
            if (result)
            {
                await NavigateAsync(typeof(PairingFlowConnectHearingInstrumentViewModel));
            }
            else
            {
                await NavigateAsync(typeof(PairingFlowSelectHearingInstrumentTypeViewModel), true);
            }         
        }

        /// <summary>
        /// Unlike the path through type selection, restart step 1 opens here without a back button.
        /// </summary>
        private async void FlowNavigationEvents_UserTappedContinueToCreateTrustedBond(object sender, EventArgs e)
        {
            await NavigateAsync(typeof(PairingFlowRestartHearingInstrumentsStep1ViewModel));
        }
        
        private async void FlowNavigationEvents_UserDidSelectHearingAidsFromScanResult(object sender, EventArgs e)
        {
            await NavigateAsync(typeof(PairingFlowConnectHearingInstrumentViewModel));
        }

        /// <summary>
        /// Hands completion to whoever listens on Completed instead of navigating.
        /// </summary>
        private void FlowNavigationEvents_UserTappedContinueToPairingCompleted(object sender, EventArgs e)
        {
            Completed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Each error value maps to one error screen. Values that do not apply to the current
        /// platform throw NotSupportedException before any navigation.
        /// </summary>
        public async Task ShowError(PairingFlowErrorEnum pairingFlowErrorEnum)
        {
            Logger.Trace($"{nameof(ShowError)}: {pairingFlowErrorEnum}");

            Type viewModelType;

            switch (pairingFlowErrorEnum)
            {
                case PairingFlowErrorEnum.FailedNoPairedHIs:

                    // The MFi pairing guide applies only outside Android.
                    if (Platform.IsAndroid) throw new NotSupportedException("Not relevant for Android");

                    viewModelType = typeof(PairingFlowMFiPairingGuideViewModel);
                    break;

                // Suggested app
                case PairingFlowErrorEnum.SupportedBySuggestedApp:
                    viewModelType = typeof(SuggestFenlarioEnhanceSelectViewModel);
                    break;

                // An installed app gets the open-app screen, and a missing one gets the store
                // screen.
                case PairingFlowErrorEnum.FailedOnlySupportedByOtherApp:

                    if (_appLauncher.CanOpenApp())
                    {
                        viewModelType = typeof(PairingFlowNotCompatibleHearingAidOpenInstalledAppViewModel);
                    }
                    else
                    {
                        viewModelType = typeof(PairingFlowNotCompatibleHearingAidGoToStoreViewModel);
                    }                  

                    break;

                case PairingFlowErrorEnum.FailedUnsupportedHIs:
                    viewModelType = typeof(PairingFlowNotCompatibleHearingAidGoToDemoModeAppViewModel);
                    break;

                case PairingFlowErrorEnum.HearingAidsNotFoundDuringScanning:
                    viewModelType = typeof(PairingFlowNoHearingAidsFoundViewModel);
                    break;

                case PairingFlowErrorEnum.LocationPermissionIsMissing:

                    // Location permission and location services apply only to Android.
                    if (Platform.IsIOS) throw new NotSupportedException("Not relevant for iOS");

                    viewModelType = typeof(PairingFlowRequestLocationPermissionViewModel);
                    break;

                case PairingFlowErrorEnum.GeolocationIsDisabled:

                    if (Platform.IsIOS) throw new NotSupportedException("Not relevant for iOS");

                    viewModelType = typeof(PairingFlowTurnOnLocationServicesViewModel);
                    break;

                case PairingFlowErrorEnum.BluetoothIsOff:
                    viewModelType=typeof(PairingFlowTurnOnBluetoothViewModel);
                    break;

                case PairingFlowErrorEnum.BluetoothIsUnauthorized:
                    // Resolved from the IoC container at call time.
                    var appInfo = Mvx.IoCProvider.Resolve<Classes.IAppInfo>();
                    // On Android this screen is shown only when the OS is newer than 11 and the
                    // target API is above 30. Either condition failing throws.
                    if (Platform.IsAndroid && (Platform.IsAndroid_11_0_OrBelow || appInfo.IsAndroidTargetApi_30_OrBelow))
                    {
                        throw new NotSupportedException("Not relevant for Android");
                    }                    
                    viewModelType = typeof(PairingFlowRequestBluetoothPermissionViewModel);
                    break;

                case PairingFlowErrorEnum.BondingFailed:
                    viewModelType = typeof(PairingFlowBondingFailedViewModel);
                    break;

                // Any error value not listed above gets the generic something-went-wrong screen.
                default:
                    viewModelType = typeof(PairingFlowSomethingWentWrongViewModel);
                    break;
            }

            // Error screens open with the back button disabled.
            await NavigateAsync(viewModelType);
        }
    }
}
