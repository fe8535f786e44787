/*
 * Turns the combined receiver status into error dialogs and local notifications, using persisted
 * per-side flags to skip sides that were already handled. Callers ask GetEarsideToShowDialogFor or
 * GetEarsideToSendPushNotificationFor for a side, then pass that side to ShowRieErrorDialog or
 * SendRieErrorPushNotification. This class only ever writes false to those flags. It clears them
 * when the combined status is Ok, both at construction and on RieStatusChanged, and when the
 * configuration changes to Bilateral.
 */
using System;
using Gandalf.Classes;
using Gandalf.ViewModels;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Persistence;
using CyveZo.App.Model;
using CyveZo.App.Model.Managers;

namespace Gandalf.ReceiverInEar
{
    public class RieErrorHandler : MvxViewModel
    {
        private readonly IReceiverInEarManager _rieManager;
        private readonly ILocalNotification _localNotification;
        private readonly IPersistenceManager _persistenceManager;
        private readonly IHearingModel _hearingModel;
        private readonly IAppStateManager _appStateManager;

        private bool _dialogIsVisible;
        private MvxCommand _closeDialogCommand;

        public RieErrorHandler(IReceiverInEarManager rieManager, 
            ILocalNotification localNotification, 
            IPersistenceManager persistenceManager,
            IHearingModel hearingModel,
            IAppStateManager appStateManager)
        {
            _rieManager = rieManager ?? throw new ArgumentNullException(nameof(rieManager));
            _localNotification = localNotification ?? throw new ArgumentNullException(nameof(localNotification));
            _persistenceManager = persistenceManager ?? throw new ArgumentNullException(nameof(_persistenceManager));
            _hearingModel = hearingModel ?? throw new ArgumentNullException(nameof(hearingModel));
            _appStateManager = appStateManager ?? throw new ArgumentNullException(nameof(appStateManager));

            // The subscription is bound to the hearing system object that is current at
            // construction.
            _hearingModel.CurrentHearingSystem.HearingSystemConfigurationChanged += OnHearingSystemConfigurationChanged;
            // Clears stale flags at once if the receivers are already Ok, since RieStatusChanged
            // only reports later changes.
            ClearFlagsIfAllReceiversAreInOkState(_rieManager.CurrentRieStatus);
            _rieManager.RieStatusChanged += OnRieStatusChanged;
        }

        /// <summary>
        /// Returns a task that completes with true once the dialog is closed, with false when the
        /// app is not focused and no dialog is shown, and with true at once for None. For a value
        /// outside these four cases the task is never completed.
        /// </summary>
        public System.Threading.Tasks.Task<bool> ShowRieErrorDialog(RieErrorSide earside)
        {
            var taskCompletionSource = new System.Threading.Tasks.TaskCompletionSource<bool>(); 
            switch (earside)
            {
                case RieErrorSide.Left:
                    ShowRieErrorDialog(new StringsIds("RieNotificationBodyCriticalErrorLeft"), "DialogBoxRieNotificationLeft", taskCompletionSource);
                    break;
                case RieErrorSide.Right:
                    ShowRieErrorDialog(new StringsIds("RieNotificationBodyCriticalErrorRight"), "DialogBoxRieNotificationRight", taskCompletionSource);
                    break;
                case RieErrorSide.Both:
                    ShowRieErrorDialog(new StringsIds("RieNotificationBodyCriticalErrorBoth"), "DialogBoxRieNotificationBoth", taskCompletionSource);
                    break;
                case RieErrorSide.None:
                    taskCompletionSource.SetResult(true);
                    break;
            }
            return taskCompletionSource.Task;
        }

        private void ShowRieErrorDialog(StringsIds body, string uitestid, System.Threading.Tasks.TaskCompletionSource<bool> taskCompletionSource)
        {
            if (_appStateManager.IsAppFocused)
            {
                var title = new StringsIds("RieNotificationTitleCriticalError");
                // This command is replaced for each dialog shown; DismissRieErrorDialog runs the
                // latest one, which completes the latest task.
                _closeDialogCommand = new MvxCommand(() =>
                {
                    _dialogIsVisible = false;
                    // TrySetResult ignores a source that was already completed, so the close
                    // command may run more than once per dialog.
                    taskCompletionSource.TrySetResult(true);
                });

                var closeDialogButton = DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("ConnectivityButtonOK"), _closeDialogCommand, true);
                _dialogIsVisible = true;
                DialogViewModel.ShowDialog(title, body, new[] { closeDialogButton }, uitestid);    
            }
            else
            {
                // No dialog is kept for later; false tells the caller that nothing was shown.
                taskCompletionSource.SetResult(false);
            }
        }

        public void DismissRieErrorDialog()
        {
            // Acts only while a dialog shown by this handler is visible; running the close command
            // completes the waiting task with true.
            if (_dialogIsVisible)
            {
                DialogViewModel.Close();
                _closeDialogCommand?.Execute();
            } 
        }

        public void SendRieErrorPushNotification(RieErrorSide earside)
        {
            // None, or any other value, sends nothing.
            switch (earside)
            {
                case RieErrorSide.Left:
                    SendRieErrorPushNotification(new StringsIds("RieNotificationBodyCriticalErrorLeft"));
                    break;
                case RieErrorSide.Right:
                    SendRieErrorPushNotification(new StringsIds("RieNotificationBodyCriticalErrorRight"));
                    break;
                case RieErrorSide.Both:
                    SendRieErrorPushNotification(new StringsIds("RieNotificationBodyCriticalErrorBoth"));
                    break;
            }
        }
        
        private void SendRieErrorPushNotification(StringsIds body)
        {
            var title = new StringsIds("RieNotificationTitleCriticalError");

            // Every side uses the same ReceiverError identifier, together with the Text of both
            // string ids.
            _localNotification.SendLocalNotification(title.Text, null, body.Text, LocalNotificationIdentifier.ReceiverError, true);
        }

        public RieErrorSide GetEarsideToShowDialogFor(RieStatus currentRieStatus)
        {
            // A null status, or any state other than NotOk, yields None. Example: HiSide Left with
            // the left flag unset gives Left; once the left flag is set, it gives None.
            if (currentRieStatus?.ErrorState == RieErrorState.NotOk)
            {
                var didShowRieErrorDialogForLeft = _persistenceManager.GetDidShowRieErrorDialog(RieErrorSide.Left);
                var didShowRieErrorDialogForRight = _persistenceManager.GetDidShowRieErrorDialog(RieErrorSide.Right);

                // With both flags set, nothing is shown. Both is returned whenever at most one
                // flag is set, so a side already shown appears again in a Both dialog.
                if (didShowRieErrorDialogForLeft && didShowRieErrorDialogForRight)
                {
                    return RieErrorSide.None;
                }

                switch (currentRieStatus.HiSide)
                {
                    case RieErrorSide.Both:
                        return RieErrorSide.Both;
                    case RieErrorSide.Left:
                        return didShowRieErrorDialogForLeft ? RieErrorSide.None : RieErrorSide.Left;
                    case RieErrorSide.Right:
                        return didShowRieErrorDialogForRight ? RieErrorSide.None : RieErrorSide.Right;
                    case RieErrorSide.None:
                        break;
                }
            }
            return RieErrorSide.None;
        }

        public RieErrorSide GetEarsideToSendPushNotificationFor(RieStatus currentRieStatus)
        {
            // Same rules as GetEarsideToShowDialogFor but against the separate notification flags,
            // so a dialog and a notification are tracked independently for each side.
            if (currentRieStatus?.ErrorState == RieErrorState.NotOk)
            {
                var didSendRieErrorPushNotificationForLeft = _persistenceManager.GetDidSendRieErrorPushNotification(RieErrorSide.Left);
                var didSendRieErrorPushNotificationForRight = _persistenceManager.GetDidSendRieErrorPushNotification(RieErrorSide.Right);

                if (didSendRieErrorPushNotificationForLeft && didSendRieErrorPushNotificationForRight)
                {
                    return RieErrorSide.None;
                }

                switch (currentRieStatus.HiSide)
                {
                    case RieErrorSide.Both:
                        return RieErrorSide.Both;
                    case RieErrorSide.Left:
                        return didSendRieErrorPushNotificationForLeft ? RieErrorSide.None : RieErrorSide.Left;
                    case RieErrorSide.Right:
                        return didSendRieErrorPushNotificationForRight ? RieErrorSide.None : RieErrorSide.Right;
                    case RieErrorSide.None:
                        break;
                }

            }
            return RieErrorSide.None;
        }

        private void OnRieStatusChanged(object sender, System.EventArgs e)
        {
            // Reads the manager's CurrentRieStatus instead of the event args. The combined state
            // is Ok only when both sides are Ok, so one-sided systems never clear their flags this
            // way.
            ClearFlagsIfAllReceiversAreInOkState(_rieManager.CurrentRieStatus);
        }

        private void ClearFlagsIfAllReceiversAreInOkState(RieStatus currentRieStatus)
        {
            if (currentRieStatus?.ErrorState == RieErrorState.Ok)
            {
                ClearPersistedValues();
            }
        }

        private void OnHearingSystemConfigurationChanged(HearingSystemConfiguration hearingSystemConfiguration)
        {
            // Switching to Bilateral clears all flags so both ears can be reported again; other
            // configurations keep the flags.
            if (hearingSystemConfiguration == HearingSystemConfiguration.Bilateral)
            {
                ClearPersistedValues();
            }
        }

        public void ClearPersistedValues()
        {
            // Both fans out to the left and right keys in the settings extension.
            _persistenceManager.SetDidSendRieErrorPushNotification(RieErrorSide.Both, false);
            _persistenceManager.SetDidShowRieErrorDialog(RieErrorSide.Both, false);
        }
    }
}
