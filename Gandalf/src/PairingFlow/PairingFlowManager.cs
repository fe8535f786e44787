/*
 * Drives the pairing flow's lifecycle. Connection manager events and RequestActivatePairingFlow
 * request activation by starting the startup manager. ActivatePairingFlow then resets Bluetooth
 * and connection state, subscribes to error and navigation events and starts the flow, and it
 * throws if the flow is already active or demo mode is on. StartPairingFlowAsync runs under an
 * async lock and either shows an error screen or starts navigation, and the error reporter's
 * events call it again. Completion or exit unsubscribes, clears the activation flags and raises
 * PairingFlowCompleted, while IsPairingFlowActive starts and stops the return-to-app notification
 * service.
 */
using System;
using System.Threading.Tasks;
using Gandalf.EntryFlow;
using Gandalf.Extensions;
using Gandalf.Managers;
using Gandalf.PairingFlow.ErrorDetection;
using Gandalf.PairingFlow.Interfaces;
using Gandalf.PairingFlow.Scanning;
using H.Mobile;
using MvvmCross.Navigation;
using Persistence;
using CyveZo.App.BLE;
using CyveZo.App.Common;
using Nito.AsyncEx;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;
using CyveZo.App.Model.Managers.Scanning;

namespace Gandalf.PairingFlow
{
    public class PairingFlowManager : IPairingFlowManager, IDisposable
    {
        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<PairingFlowManager>();
        /// <summary>
        /// Backing field for IsPairingFlowActive; write through the property so the return-to-app
        /// service is started and stopped with it.
        /// </summary>
        private bool _isPairingFlowActive;
        /// <summary>
        /// While true, error events are ignored and StartPairingFlowAsync returns early unless it
        /// is told to continue, so only one error screen is driven at a time.
        /// </summary>
        private bool _isShowingError;
        private readonly IConnectionManager _connectionManager;
        private readonly IPersistenceManager _persistenceManager;
        private readonly IHearingModel _hearingModel;
        private readonly IStartupManager _startupManager;
        private readonly IBleScanManager _bleScanningManager;
        private readonly IBLEManager _bleManager;
        private readonly IHelpUserToReturnToAppAfterMFiPairingService _helpUserToReturnToAppAfterMFiPairing;
        private readonly IPairingFlowHelperFunctions _pairingFlowHelperFunctions;
        private readonly IEntryFlowManager _entryFlowManager;
        /// <summary>
        /// Set for the duration of ExitPairingFlowAsync so a second exit request, from the user or
        /// from demo mode, returns at once.
        /// </summary>
        private bool _isExiting;

        public IPairingFlowNavigationEvents FlowNavigationEvents { get; }

        public IPairingFlowErrorReporter PairingFlowErrorReporter { get; }

        /// <summary>
        /// Replaced with a new instance at every StartPairingFlowAsync that gets past the error
        /// checks; ShouldScan and CreatePairingFlowUserDataSnapshot dereference it, so it must be
        /// set before they are used.
        /// </summary>
        public IPairingFlowUserData PairingFlowUserData { get; set; } = null;

        /// <summary>
        /// A private copy of user data, that is taken when PairingFlowUserData is loaded.
        /// PairingFlowUserData will get new values from scanning crawler, when the user cancels the pairing flow,
        /// we need to restore the orginal 'loaded' PairingFlowUserData data.
        /// </summary>
        public IPairingFlowUserData PairingFlowUserDataSnapshot { get; private set; }

        /// <summary>
        /// Created once on the first successful start and reused by later starts; SuperReset
        /// cancels its scan when Bluetooth is usable.
        /// </summary>
        public ScanningCoordinator ScanningCoordinator { get; internal set; }

        public PairingFlowNavigationManager FlowNavigationManager { get; }

        /// <summary>
        /// Set by RequestActivatePairingFlow and cleared by activation, completion and exit; while
        /// set, further requests are ignored.
        /// </summary>
        public bool IsActivatePairingFlowRequested { get; internal set; }

        public event EventHandler PairingFlowCompleted;

        public bool IsPairingFlowActive
        {
            get => _isPairingFlowActive;
            // Activating starts the return-to-app service and deactivating stops it; setting the
            // current value again does nothing, so Start is not repeated.
            internal set
            {
                // Guard to avoid executing when the value has not changed.
                if (value == _isPairingFlowActive)
                {
                    return;
                }

                Logger.Trace($"IsPairingFlowActive changed from {_isPairingFlowActive} to {value}");

                _isPairingFlowActive = value;
                if (_isPairingFlowActive)
                {
                    _helpUserToReturnToAppAfterMFiPairing.Start();
                }
                else
                {
                    _helpUserToReturnToAppAfterMFiPairing.Stop();
                }
            }
        }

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
        /// Scanning is wanted only when no hearing aids are in the MFi settings and the user has
        /// not yet picked a scanned pair.
        /// </summary>
        public bool ShouldScan => !_pairingFlowHelperFunctions.AnyHearingAidsInMFiSettings && PairingFlowUserData.SelectedBleScanPair == null;
        public bool IsCreatingTrustedBond => _connectionManager.TrustedBondPhase != ConnectionManagerTrustedBondPhase.None;

        /// <summary>
        /// Serialises StartPairingFlowAsync, which activation, error events and error clearing can
        /// all start without awaiting.
        /// </summary>
        private readonly AsyncLock _lockOperations = new AsyncLock();

        public PairingFlowManager(
            IConnectionManager connectionManager,
            IPairingFlowNavigationEvents flowNavigationEvents,
            IPairingFlowErrorReporter pairingFlowErrorReporter,
            IPersistenceManager persistenceManager,
            IHearingModel hearingModel,
            IStartupManager startupManager,
            IMvxNavigationService navigationService,
            IGNPresenter presenter,
            IBleScanManager bleScanningManager,
            IPairingFlowAppLauncher appLauncher,
            IBLEManager bleManager,
            IPairingFlowHelperFunctions pairingFlowHelperFunctions,
            IHelpUserToReturnToAppAfterMFiPairingService helpUserToReturnToAppAfterMFiPairingService,
            IEntryFlowManager entryFlowManager)
        {
            _persistenceManager = persistenceManager ?? throw new ArgumentNullException(nameof(persistenceManager));
            _connectionManager = connectionManager ?? throw new ArgumentNullException(nameof(connectionManager));
            _hearingModel = hearingModel ?? throw new ArgumentNullException(nameof(hearingModel));
            FlowNavigationEvents = flowNavigationEvents ?? throw new ArgumentNullException(nameof(flowNavigationEvents));
            PairingFlowErrorReporter = pairingFlowErrorReporter ?? throw new ArgumentNullException(nameof(pairingFlowErrorReporter));
            _startupManager = startupManager ?? throw new ArgumentNullException(nameof(startupManager));
            _bleScanningManager = bleScanningManager ?? throw new ArgumentNullException(nameof(bleScanningManager));
            _bleManager = bleManager ?? throw new ArgumentNullException(nameof(bleManager));
            _pairingFlowHelperFunctions = pairingFlowHelperFunctions ?? throw new ArgumentNullException(nameof(pairingFlowHelperFunctions));
            _helpUserToReturnToAppAfterMFiPairing = helpUserToReturnToAppAfterMFiPairingService ?? throw new ArgumentNullException(nameof(helpUserToReturnToAppAfterMFiPairingService));
            _entryFlowManager = entryFlowManager ?? throw new ArgumentNullException(nameof(entryFlowManager));

            // The navigation manager receives this instance and the shared collaborators, and
            // Attach subscribes to its Completed event.
            FlowNavigationManager = new PairingFlowNavigationManager(
                this,
                FlowNavigationEvents,
                navigationService,
                presenter,
                _connectionManager,
                appLauncher,
                _pairingFlowHelperFunctions);
            // Subscribed at construction so the trusted-bond request can trigger activation before
            // any flow is active.
            ListenForAutoStartPairingFlow();
        }

        // The ConnectionManager won't autoconnect if the pairing flow screen is not showing.
        // Because there is issues regarding navigating to the pairing flow, take a reference
        // to the pairing flow while it is being constructed and initialized.
        private void ListenForAutoStartPairingFlow()
        {
            _connectionManager.DiscoverStateChanged -= ConnectionManager_DiscoverStateChanged;
            _connectionManager.TrustedBondRequired += ConnectionManager_TrustedBondRequired;
        }

        /// <summary>
        /// Mirror of Detach. C# += adds a second copy of a handler that is already attached, so
        /// every Attach must be matched by a Detach; ActivatePairingFlow's active-flow guard keeps
        /// it to one Attach per activation.
        /// </summary>
        private void Attach()
        {
            PairingFlowErrorReporter.OnError += PairingFlowErrorReporter_OnError;
            PairingFlowErrorReporter.ErrorCleared += PairingFlowErrorReporter_ErrorCleared;
            FlowNavigationManager.Completed += FlowNavigationManager_CompletedAsync;
            FlowNavigationEvents.PairingCompleted += FlowNavigationEvents_PairingCompleted;
            FlowNavigationEvents.UserRequestedExitPairingFlow += FlowNavigationEvents_UserRequestedExitPairingFlow;
            FlowNavigationEvents.UserTappedGoToDemoMode += FlowNavigationEvents_UserTappedGoToDemoMode;
            _connectionManager.DiscoverStateChanged += ConnectionManager_DiscoverStateChanged;
        }

        private void Detach()
        {
            PairingFlowErrorReporter.OnError -= PairingFlowErrorReporter_OnError;
            PairingFlowErrorReporter.ErrorCleared -= PairingFlowErrorReporter_ErrorCleared;
            FlowNavigationManager.Completed -= FlowNavigationManager_CompletedAsync;
            FlowNavigationEvents.PairingCompleted -= FlowNavigationEvents_PairingCompleted;
            FlowNavigationEvents.UserRequestedExitPairingFlow -= FlowNavigationEvents_UserRequestedExitPairingFlow;
            FlowNavigationEvents.UserTappedGoToDemoMode -= FlowNavigationEvents_UserTappedGoToDemoMode;
            _connectionManager.DiscoverStateChanged -= ConnectionManager_DiscoverStateChanged;
        }

        /// <summary>
        /// Used after pairing completes: Detach has removed every flow handler, and this re-adds
        /// only Completed so the navigation manager can still finish the flow while errors, exit
        /// requests and discovery changes are no longer handled.
        /// </summary>
        private void AttachPairingFlowCompleted()
        {
            FlowNavigationManager.Completed += FlowNavigationManager_CompletedAsync;
        }

        /// <summary>
        /// Preconditions: not already active and not in demo mode, or InvalidOperationException is
        /// thrown. Flags are set first, then the Bluetooth and connection reset, then event
        /// subscription, then the asynchronous start.
        /// </summary>
        public void ActivatePairingFlow() // previously command called "StartPairingFlow"
        {
            if (IsPairingFlowActive)
            {
                throw new InvalidOperationException("Pairing flow is already started");
            }

            if (_hearingModel.DemoMode)
            {
                throw new InvalidOperationException("Pairing flow should not be started while in demo mode");
            }

            IsShowingError = false;
            IsPairingFlowActive = true;
            IsActivatePairingFlowRequested = false;
            // The entry flow counts as not completed until FlowNavigationEvents_PairingCompleted
            // stores true.
            _persistenceManager.EntryFlowCompleted(false);

            // The BLE manager is initialised here on every platform except iOS.
            if (!H.Mobile.Platform.IsIOS)
            {
                _bleManager.Initialize();
            }

            // Runs before Attach, so the flow's handlers are not yet subscribed while discovery is
            // cancelled and the system is forgotten.
            SuperReset();

            Attach();

            // Not awaited; the start waits for the operation lock and for the error check.
            StartPairingFlowAsync().FireAndForgetSafeAsync();
        }

        public void CreatePairingFlowUserDataSnapshot()
        {
            // Clone's result is cast to the concrete PairingFlowUserData type, and
            // PairingFlowUserData must not be null here.
            PairingFlowUserDataSnapshot = (PairingFlowUserData) PairingFlowUserData.Clone();
        }

        public void RestorePairingFlowUserDataSnapshot()
        {
            // Assigns the snapshot instance itself, so changes made after restoring also appear in
            // the snapshot.
            PairingFlowUserData = PairingFlowUserDataSnapshot;
        }

        public void RequestActivatePairingFlow() // previously command called "RequestRestart"
        {
            // A request is dropped with a warning when the flow is already active or a request is
            // still pending; otherwise the flag is set and the startup manager is started.
            if (IsPairingFlowActive)
            {
                Logger.Warn("RequestRestart was abandoned because IsPairingFlowActive");
                return;
            }

            if (IsActivatePairingFlowRequested)
            {
                Logger.Warn("RequestRestart was abandoned because IsRestartRequested");
                return;
            }

            IsActivatePairingFlowRequested = true;
            _startupManager.Start();
        }

        /// <summary>
        /// Example: with errorReported OK the error reporter's check decides; with a specific error
        /// that error is shown without checking; RestartEntryFlowDontShowError becomes OK, so a
        /// fresh check runs. continueIfIsShowingError lets the error-cleared path proceed while an
        /// error screen is up.
        /// </summary>
        private async Task StartPairingFlowAsync(
            PairingFlowErrorEnum errorReported = PairingFlowErrorEnum.OK,
            bool continueIfIsShowingError = false)
        {
            using (await _lockOperations.LockAsync())
            {
                Logger.Trace($"StartPairingFlowAsync: {errorReported}");

                if (IsShowingError && !continueIfIsShowingError)
                {
                    Logger.Trace("StartPairingFlowAsync cancelled due to IsShowingError and !continueIfIsShowingError");
                    return;
                }

                FlowNavigationManager.Initialize();

                // Reset the pairingflowdata
                PairingFlowUserData = new PairingFlowUserData();

                // Mapping this value to OK makes the next line run a new error check instead of
                // showing it as an error.
                errorReported = errorReported == PairingFlowErrorEnum.RestartEntryFlowDontShowError ? PairingFlowErrorEnum.OK : errorReported;

                PairingFlowErrorEnum pairingFlowError = errorReported != PairingFlowErrorEnum.OK ? errorReported : await PairingFlowErrorReporter.PerformErrorCheckAsync();
                if (pairingFlowError != PairingFlowErrorEnum.OK)
                {
                    // Set before showing the error so concurrent error events are ignored while
                    // the error screen is up.
                    IsShowingError = true;
                    await FlowNavigationManager.ShowError(pairingFlowError);
                    return;
                }

                // Reset again only after the error check has passed, just before navigation
                // starts.
                SuperReset();

                InitializeScanningCoordinatorFenreVioIsNotAlreadyInitialized();

                IsShowingError = false;
                await FlowNavigationManager.StartAsync();
            }
        }

        private void InitializeScanningCoordinatorFenreVioIsNotAlreadyInitialized()
        {
            // Created only when null, so one coordinator lives across restarts.
            ScanningCoordinator ??= new ScanningCoordinator(_bleScanningManager);
        }

        private async Task CompletePairingFlowAsync()
        {
            Logger.Trace("CompletePairingFlow");

            // Completing an inactive flow throws, unlike exiting, which only logs a warning.
            if (!IsPairingFlowActive)
            {
                throw new InvalidOperationException("Pairing flow is not started");
            }

            Detach();
            // Deactivating stops the return-to-app service.
            IsPairingFlowActive = false;
            IsActivatePairingFlowRequested = false;

            // Not awaited; the connection manager is reset only when no hearing aids are in the
            // MFi settings.
            ChangeConnectionToAutoConnect();

            // Listeners are notified before navigation is finalised.
            PairingFlowCompleted?.Invoke(this, EventArgs.Empty);

            await FlowNavigationManager.Finalize();
        }

        private async void ChangeConnectionToAutoConnect()
        {
            if (!_pairingFlowHelperFunctions.AnyHearingAidsInMFiSettings)
            {
                await _connectionManager.Reset();
            }
        }

        private async Task ExitPairingFlowAsync()
        {
            Logger.Trace("ExitPairingFlow");

            // Both guards return quietly with a warning, so repeated or late exit requests do no
            // harm to the state.
            if (_isExiting)
            {
                Logger.Warn("ExitPairingFlow: already exiting.");
                return;
            }

            if (!IsPairingFlowActive)
            {
                Logger.Warn("ExitPairingFlow: Pairing flow is not started.");
                return;
            }

            _isExiting = true;
            Detach();
            // Unlike completion, exiting forgets the paired system and clears the
            // entry-flow-completed flag, and the active and requested flags are cleared only after
            // navigation is finalised.
            SuperReset();

            await FlowNavigationManager.Finalize();

            _persistenceManager.EntryFlowCompleted(false);
            IsActivatePairingFlowRequested = false;
            IsPairingFlowActive = false;

            PairingFlowCompleted?.Invoke(this, EventArgs.Empty);

            _isExiting = false;
        }

        private void SuperReset()
        {
            // Navigation is stopped in every case; the Bluetooth steps run only when the BLE
            // manager is neither Off nor Initial.
            Logger.Trace("SuperReset started");

            FlowNavigationManager.Stop();

            if (_bleManager.State == BLEState.Off || _bleManager.State == BLEState.Initial)
            {
                Logger.Trace($"SuperReset skipped operations involving bluetooth due to the state of BLEManager ({_bleManager.State}).");
                return;
            }

            ScanningCoordinator?.CancelScanAndWaitForUserSelectingInstrument();
            _connectionManager.CancelDiscoveryAttempt();

            try
            {
                // Failures are logged and not rethrown, so a failed forget does not stop
                // activation, start or exit.
                _connectionManager.ForgetSystem(true);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, $"Exception thrown from _connectionManager.{nameof(_connectionManager.ForgetSystem)}");
            }

            Logger.Trace("SuperReset done");
        }

        private void AutoStartPairingFlowIfNotAlreadyStarted()
        {
            // Nothing happens when the flow is already active, and RequestActivatePairingFlow also
            // drops duplicate pending requests.
            if (!IsPairingFlowActive)
            {
                Logger.Trace("AutoStartPairingFlowIfNotAlreadyStarted -> RequestRestart()");
                RequestActivatePairingFlow();
            }
        }

        private void ConnectionManager_TrustedBondRequired()
        {
            AutoStartPairingFlowIfNotAlreadyStarted();
        }

        private void ConnectionManager_DiscoverStateChanged(ConnectionManagerDiscoverState discoverState, ConnectionManagerDiscoverIdleStatus discoverIdleStatus)
        {
            // Workaround: [iOS] Gandalf will not go back to connect screen when removing the pairing on another phone(Scenario3)
            // The ANCS service will reconnect if fitting is done while bonded. The pairing-flow will restart
            if (discoverIdleStatus == ConnectionManagerDiscoverIdleStatus.FittingDone && _connectionManager.HearingSystemDescriptor.IsComplete)
            {
                FlowNavigationEvents.RaisePairingCompleted();
            }
            else
            {
                AutoStartPairingFlowIfNotAlreadyStarted();
            }
        }

        private void PairingFlowErrorReporter_OnError(object sender, PairingFlowErrorEnum e)
        {
            // Ignored while an error screen is up; otherwise the flow restarts with this error,
            // which StartPairingFlowAsync shows without running a new check.
            if (IsShowingError)
            {
                return;
            }

            StartPairingFlowAsync(e).FireAndForgetSafeAsync();
        }

        private void PairingFlowErrorReporter_ErrorCleared(object sender, EventArgs e)
        {
            // Restarts past the IsShowingError guard with a value that becomes OK, so a fresh
            // error check decides whether another error is shown or navigation starts.
            StartPairingFlowAsync(PairingFlowErrorEnum.RestartEntryFlowDontShowError, true).FireAndForgetSafeAsync();
        }

        private void FlowNavigationEvents_PairingCompleted(object sender, EventArgs e)
        {
            // Records completion, then keeps only the Completed subscription for the rest of the
            // flow.
            _persistenceManager.EntryFlowCompleted(true);
            Detach();
            AttachPairingFlowCompleted();
        }

        private async void FlowNavigationManager_CompletedAsync(object sender, EventArgs e)
        {
            await CompletePairingFlowAsync();
        }

        private async void FlowNavigationEvents_UserRequestedExitPairingFlow(object sender, EventArgs e)
        {
            await ExitPairingFlowAsync();
        }

        private async void FlowNavigationEvents_UserTappedGoToDemoMode(object sender, EventArgs e)
        {
            // Demo mode is set before exiting, so ActivatePairingFlow refuses to start until demo
            // mode is turned off.
            _hearingModel.DemoMode = true;
            Gandalf.Managers.StartupManager.Rules.MainScreenRule.ShowMainScreen = true;
            _entryFlowManager.ExitEntryFlow();
            await ExitPairingFlowAsync();
        }

        #region Destructor

        ~PairingFlowManager()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Event handlers are detached and the service stopped only on explicit disposal; the
            // navigation manager is disposed on both the Dispose and finaliser paths.
            if (disposing)
            {
                Detach();
                _helpUserToReturnToAppAfterMFiPairing.Stop();
            }

            FlowNavigationManager.Dispose();
        }

        #endregion
    }
}
