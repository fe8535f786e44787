/*
 * Runs accessory pairing in two stages: a phone-pairing navigation flow, then a magic-pairing flow
 * seeded with the first stage's view model parameters. Start resets state, builds a navigation
 * manager and an error reporter whose checks depend on demo mode and hearing-system connection,
 * subscribes to events and calls StartFlow. StartFlow runs the error check and either shows an
 * error screen or starts navigation, and error reporter events call it again. Exit, cancel and
 * completion events lead to Stop, which unsubscribes, disposes the reporter and finalizes the
 * navigation manager. Attach must run after a reporter is created and Detach before it is
 * replaced.
 */
using System;
using System.Threading.Tasks;
using Gandalf.Accessory.Pairing.Base;
using Gandalf.Accessory.Pairing.ErrorDetection;
using Gandalf.Accessory.Pairing.Interfaces;
using Gandalf.Classes;
using Gandalf.Extensions;
using MvvmCross;
using MvvmCross.Navigation;
using CyveZo.App.Accessory.Device;
using CyveZo.App.Accessory.Managers;
using CyveZo.App.BLE;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;

namespace Gandalf.Accessory.Pairing.Managers
{
    public class AccessoryPairingManager : IAccessoryPairingManager, IDisposable
    {
        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<AccessoryPairingManager>();
        private readonly IMvxNavigationService _navigationService;
        private readonly IGNPresenter          _presenter;
        private readonly IBLEManager           _bleManager;
        private readonly IConnectionManager    _connectionManager;
        private readonly IHearingModel         _hearingModel;

        private AccessoryPairingViewModelParameters _viewModelParameters;
        /// <summary>
        /// Backing field for HasFlowStopped, whose setter also pushes the value to the current
        /// navigation manager.
        /// </summary>
        private bool _hasFlowStopped;

        /// <summary>
        /// True while an error screen is shown, so further OnError events do not call StartFlow
        /// again.
        /// </summary>
        private bool _isShowingError;

        public IAccessoryPairingFlowNavigationEvents  FlowNavigationEvents { get; }
        public AccessoryPairingFlowNavigationManager  FlowNavigationManager { get; private set; }
        public IAccessoryManager                      AccessoryManager      { get; private set; }
        public IAccessoryPairingFlowErrorReporter     ErrorReporter         { get; set; }
        public IAccessoryDevice                       FoundDevice           { get; set; }
        /// <summary>
        /// The setter ignores assignments of the current value, so the trace line is written only
        /// on real changes.
        /// </summary>
        private bool IsShowingError
        {
            get => _isShowingError;
            set
            {
                if (value == _isShowingError)
                {
                    return;
                }
                _isShowingError = value;
                Logger.Trace($"IsShowingError set to {_isShowingError}");
            }
        }

        /// <summary>
        /// Only stores dependencies and throws ArgumentNullException for any null one; no flow
        /// starts until Start is called.
        /// </summary>
        public AccessoryPairingManager(
            IMvxNavigationService navigationService,
            IGNPresenter presenter,
            IAccessoryPairingFlowNavigationEvents flowNavigationEvents,
            IAccessoryManager accessoryManager,
            IBLEManager bleManager,
            IConnectionManager connectionManager,
            IHearingModel hearingModel)
        {
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
            _presenter = presenter ?? throw new ArgumentNullException(nameof(presenter));
            FlowNavigationEvents = flowNavigationEvents ?? throw new ArgumentNullException(nameof(flowNavigationEvents));
            AccessoryManager = accessoryManager ?? throw new ArgumentNullException(nameof(accessoryManager));
            _bleManager = bleManager ?? throw new ArgumentNullException(nameof(bleManager));
            _connectionManager = connectionManager ?? throw new ArgumentNullException(nameof(connectionManager));
            _hearingModel = hearingModel ?? throw new ArgumentNullException(nameof(hearingModel));
        }

        public async Task Start(IAccessoryDevice accessoryDevice = null)
        {
            // Assigned before the new navigation manager is created, so the value reaches only a
            // manager left from an earlier run, if any.
            HasFlowStopped = false;
            FoundDevice = accessoryDevice;
            IsShowingError = false;

            FlowNavigationManager = new AccessoryPairingFlowNavigationManagerForPhonePairing(_navigationService, _presenter, FlowNavigationEvents);
            // In demo mode the flags are default and no condition is checked; otherwise Bluetooth
            // being off or its permission being denied counts as an error.
            ErrorReporter = new AccessoryPairingFlowErrorReporter(_bleManager, _connectionManager, _hearingModel)
            {
                ErrorFlags = DemoModeHelper.IsInDemoMode ? default : AccessoryPairingFlowErrorReporterFlags.BLEOff | AccessoryPairingFlowErrorReporterFlags.BLEPermissionDenied
            };

            var hearingSystemIsFullyConnected = _hearingModel.CurrentHearingSystem.HearingSystemFullyConnected();

            // Example: outside demo mode with the hearing system not fully connected, the flags
            // become BLEOff | BLEPermissionDenied | HIsDisconnected.
            if (!DemoModeHelper.IsInDemoMode && !hearingSystemIsFullyConnected)
            {
                ErrorReporter.ErrorFlags |= AccessoryPairingFlowErrorReporterFlags.HIsDisconnected;
            }

            // Attach subscribes to the reporter instance created above, so it must come after that
            // assignment.
            Attach();
            await StartFlow();
        }

        /// <summary>
        /// Initializes navigation and then awaits the error check. Any result other than OK sets
        /// IsShowingError and shows that error. OK clears the flag and starts navigation.
        /// </summary>
        public async Task StartFlow()
        {
            FlowNavigationManager.Initialize();

            var errorType = await ErrorReporter.PerformErrorCheckAsync();
            if (errorType != ErrorDetection.AccessoryPairingFlowError.OK)
            {
                IsShowingError = true;
                await FlowNavigationManager.ShowError(errorType);
                return;
            }

            IsShowingError = false;

            await FlowNavigationManager.StartAsync();
        }

        /// <summary>
        /// Mirrors the flag onto FlowNavigationManager when one exists, so the navigation manager
        /// can see that the flow has stopped.
        /// </summary>
        protected bool HasFlowStopped
        {
            get => _hasFlowStopped;
            set
            {
                if (_hasFlowStopped != value)
                {
                    _hasFlowStopped = value;
                    if (FlowNavigationManager != null)
                    {
                        FlowNavigationManager.HasFlowStopped = value;
                    }
                }
            }
        }

        /// <summary>
        /// Detaches first so no event can restart the flow during teardown. Any exception yields
        /// false. A second call after a successful one finds FlowNavigationManager null, so the
        /// Finalize call throws and false is returned.
        /// </summary>
        public async Task<bool> Stop()
        {
            try
            {
                Detach();

                ErrorReporter?.DisposeReporter();
                ErrorReporter = null;

                // Set while the manager still exists so the stopped state reaches it before
                // Finalize.
                HasFlowStopped = true;

                await FlowNavigationManager.Finalize();
                FlowNavigationManager = null;
           
                FoundDevice = null;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Second stage: the navigation manager is built with parameters holding FoundDevice and
        /// its accessory type, and an error reporter with a wider set of checks.
        /// </summary>
        private async Task StartMagicPairing()
        {
            HasFlowStopped = false;

            _viewModelParameters = new AccessoryPairingViewModelParameters
            {
                FoundDevice = FoundDevice,
                SelectedAccessoryType = FoundDevice.AccessoryType
            };

            FlowNavigationManager = new AccessoryPairingFlowNavigationManagerForMagicPairing(_navigationService, _presenter, FlowNavigationEvents)
            {
                ViewModelParameters = _viewModelParameters
            };

            // The old reporter was already detached by the caller, so it can be disposed before
            // its replacement is attached.
            ErrorReporter?.DisposeReporter();
            // This stage also treats disabled location services as an error, in addition to the
            // Bluetooth conditions.
            ErrorReporter = new AccessoryPairingFlowErrorReporter(_bleManager, _connectionManager, _hearingModel)
            {
                ErrorFlags = DemoModeHelper.IsInDemoMode ? default : AccessoryPairingFlowErrorReporterFlags.BLEOff | AccessoryPairingFlowErrorReporterFlags.BLEPermissionDenied | AccessoryPairingFlowErrorReporterFlags.LocationServicesDisabled
            };

            Attach();

            await StartFlow();
        }

        /// <summary>
        /// async void adapter so the cancel and exit events, which use an EventHandler signature,
        /// can call Stop; its bool result is discarded.
        /// </summary>
        private async void Stop(object sender, EventArgs e)
        {
            await Stop();
        }

        /// <summary>
        /// Stop is awaited before AccessoryAdded is raised, so listeners see the flow already torn
        /// down.
        /// </summary>
        private async void PairingCompleted()
        {
            await Stop();
            FlowNavigationEvents.RaiseAccessoryAdded();
        }

        private void Attach()
        {
            ErrorReporter.OnError += AccessoryPairingFlowErrorReporter_OnError;
            ErrorReporter.ErrorCleared += AccessoryPairingFlowErrorReporter_ErrorCleared;
            FlowNavigationEvents.PairingMobilePhoneWithAccessorySucceeded += FlowNavigationEvents_PairingMobilePhoneWithAccessorySucceeded;
            FlowNavigationEvents.UserTappedExitPairing += Stop;
            FlowNavigationEvents.CancelPairingDialog_Cancel += Stop;
            FlowNavigationEvents.CouldNotBeFoundDialog_Cancel += Stop;
            FlowNavigationEvents.PairingFailedDialog_Cancel += Stop;
            FlowNavigationEvents.UserTappedOkToPairingCompleted += FlowNavigationEvents_UserTappedOkToPairingCompleted;
        }

        /// <summary>
        /// Order matters: the parameters are read before the first-stage manager stops, and Detach
        /// runs before StartMagicPairing calls Attach again, so handlers are not subscribed twice.
        /// </summary>
        private async void FlowNavigationEvents_PairingMobilePhoneWithAccessorySucceeded(object sender, EventArgs e)
        {
            // This value is overwritten when StartMagicPairing builds new parameters.
            _viewModelParameters = FlowNavigationManager.ViewModelParameters;
            FlowNavigationManager.Stop();
            Detach();
            await StartMagicPairing();
        }

        private void Detach()
        {
            // Stop sets ErrorReporter to null, so a later Detach, for example from Dispose, must
            // skip the reporter.
            if (ErrorReporter != null)
            {
                ErrorReporter.OnError -= AccessoryPairingFlowErrorReporter_OnError;
                ErrorReporter.ErrorCleared -= AccessoryPairingFlowErrorReporter_ErrorCleared;
            }
            FlowNavigationEvents.PairingMobilePhoneWithAccessorySucceeded -= FlowNavigationEvents_PairingMobilePhoneWithAccessorySucceeded;
            FlowNavigationEvents.UserTappedExitPairing -= Stop;
            FlowNavigationEvents.CancelPairingDialog_Cancel -= Stop;
            FlowNavigationEvents.CouldNotBeFoundDialog_Cancel -= Stop;
            FlowNavigationEvents.PairingFailedDialog_Cancel -= Stop;
            FlowNavigationEvents.UserTappedOkToPairingCompleted -= FlowNavigationEvents_UserTappedOkToPairingCompleted;
        }

        private void FlowNavigationEvents_UserTappedOkToPairingCompleted(object sender, EventArgs e)
        {
            PairingCompleted();
        }

        private void AccessoryPairingFlowErrorReporter_OnError(object sender, ErrorDetection.AccessoryPairingFlowError e)
        {
            // Repeated errors while an error screen is already shown would otherwise push that
            // screen again.
            if(IsShowingError)
            {
                return;
            }
            
            // Runs in the background because event handlers cannot await.
            StartFlow().FireAndForgetSafeAsync();
        }

        private void AccessoryPairingFlowErrorReporter_ErrorCleared(object sender, EventArgs e)
        {
            // Restarts the flow so StartFlow checks again and, on OK, starts navigation.
            StartFlow().FireAndForgetSafeAsync();    
        }

        #region Dispose

        ~AccessoryPairingManager()
        {
            // Passes false so event handlers are not detached from the finalizer thread; the
            // navigation manager is still disposed.
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Detach();
            }

            // Runs whether or not disposing; after Stop the manager is null and this does nothing.
            FlowNavigationManager?.Dispose();
        }

        #endregion
    }
}
