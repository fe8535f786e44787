using System;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.ReceiverInEar;
using MvvmCross;
using Persistence;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;
using CyveZo.App.Model.Managers;

namespace Gandalf.Managers.StartupManager.Rules;

/// <summary>
/// Shows a receiver-in-ear fault as a dialog when the app is active and focused, otherwise as a
/// push notification, and records what was delivered per ear side.
/// </summary>
public class ReceiverInEarDialogRule : IRuleAsync
{
        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<ReceiverInEarDialogRule>();

        private readonly IReceiverInEarManager _rieManager;
        private readonly IPersistenceManager _persistenceManager;
        private readonly IHearingModel _hearingModel;
        private readonly IAppState _appState;
        private readonly RieErrorHandler _rieErrorHandler;

        public ReceiverInEarDialogRule(
            IReceiverInEarManager rieManager, IPersistenceManager persistenceManager, IHearingModel hearingModel,
            IAppStateManager appStateManager)
        {
            _rieManager = rieManager ?? throw new ArgumentNullException(nameof(rieManager));
            _persistenceManager = persistenceManager ?? throw new ArgumentNullException(nameof(persistenceManager));
            _hearingModel = hearingModel ?? throw new ArgumentNullException(nameof(hearingModel));
            _rieErrorHandler = Mvx.IoCProvider.IoCConstruct<RieErrorHandler>();
            _appState = appStateManager ?? throw new ArgumentNullException(nameof(appStateManager));
        }

        public bool ShowInDemoMode => false;

        public bool ShowInEntryFlow => false;

        public async Task<bool> IsMatchAsync()
        {
            // Yielding first means the checks run after the caller's synchronous part, never
            // inline with it.
            await Task.Yield();

            // Don't show RIE errors before entry flow is completed OR if instruments are connecting
            if (!_persistenceManager.EntryFlowCompleted() || _hearingModel.LiveHearingSystem.AnyConnectingHearingInstruments())
            {
                return await Task.FromResult(false);
            }

            // Match if we should show RIE dialog
            if (_rieErrorHandler.GetEarsideToShowDialogFor(_rieManager.CurrentRieStatus) != RieErrorSide.None)
            {
                return await Task.FromResult(true);
            }

            // Match if we should show RIE push notification
            if (_rieErrorHandler.GetEarsideToSendPushNotificationFor(_rieManager.CurrentRieStatus) != RieErrorSide.None)
            {
                return await Task.FromResult(true);
            }

            return await Task.FromResult(false);
        }

        public async Task<bool> ExecuteAsync()
        {
            await Task.Yield();

            // Show RIE push notification (the possible backlog) if app is NOT active or NOT focused
            if (!_appState.IsAppActive || !_appState.IsAppFocused)
            {
                // The earside can be None here when only a dialog is pending; it is passed on
                // unchanged.
                var earsideToSendRieErrorPushNotificationFor =
                    _rieErrorHandler.GetEarsideToSendPushNotificationFor(_rieManager.CurrentRieStatus);

                _rieErrorHandler.SendRieErrorPushNotification(earsideToSendRieErrorPushNotificationFor);

                // Keep track of what we have shown to prevent duplicate push notifications from being sent in the
                // future
                _persistenceManager.SetDidSendRieErrorPushNotification(
                    earsideToSendRieErrorPushNotificationFor, true);
            }

            // The handler is attached only for the time the dialog is awaited, so a fault that
            // clears while the dialog is open dismisses it.
            _rieManager.RieStatusChanged += RieManager_RieStatusChanged;

            var earsideToShowRieErrorDialog = _rieErrorHandler.GetEarsideToShowDialogFor(_rieManager.CurrentRieStatus);

            // Show RIE dialog (the possible backlog) if app is active and focused
            if (_appState.IsAppActive && _appState.IsAppFocused)
            {
                // Wait on the RIE error dialog until it is shown to the user...
                if (await _rieErrorHandler.ShowRieErrorDialog(earsideToShowRieErrorDialog))
                {
                    _persistenceManager.SetDidShowRieErrorDialog(earsideToShowRieErrorDialog, true);
                }
            }

            // Detached on every path that reaches here; an exception from the dialog would leave
            // the handler attached.
            _rieManager.RieStatusChanged -= RieManager_RieStatusChanged;

            // Once the status is back to Ok, persisted sent/shown flags are cleared so a future
            // fault is reported afresh.
            if (_rieManager.CurrentRieStatus.ErrorState == RieErrorState.Ok)
            {
                _rieErrorHandler.ClearPersistedValues();
            }

            return true;
        }

        private void RieManager_RieStatusChanged(object sender, RieStatusChangedEventArgs e)
        {
            if (_rieManager.CurrentRieStatus.ErrorState == RieErrorState.Ok)
            {
                _rieErrorHandler.DismissRieErrorDialog();
            }
        }
}
