/*
 * Handles button taps from the VoIP call notifications. The presenter's pending intents deliver a
 * broadcast with a CallResponseAction extra, which OnReceive reads. PerformClickAction then
 * answers, rejects or ends the current call through the IVoipManager resolved from the MvvmCross
 * container, and cancels the call notification through the presenter's static method.
 */
using Android.Content;
using MvvmCross;
using CyveZo.App.Common.Logging;
using CyveZo.XPlatform.CloudCommonData;
using Gandalf.Droid.Platform.VoIP;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using Gandalf.Managers.VoipManager;

namespace Gandalf.Droid.Platform.Notifications
{
    [BroadcastReceiver(Enabled = true)]
    public class VoipNotificationButtonsActionReceiver : BroadcastReceiver
    {
        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<VoipNotificationButtonsActionReceiver>();
        private static readonly IMvxMessenger _messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>(); 
        /// <summary>
        /// The first instance resolves the navigation service and stores it in the static field;
        /// later instances reuse it.
        /// </summary>
        private readonly IMvxNavigationService NavigationService = _navigationService ?? (_navigationService = Mvx.IoCProvider.Resolve<IMvxNavigationService>());
        private static IMvxNavigationService _navigationService;
        private Context _context;

        public override void OnReceive(Context context, Intent intent)
        {
            _context = context;
            Logger.Debug("VoipNotificationButtonsActionReceiver OnReceive");
            // Broadcasts without extras or without the action extra are ignored.
            if (intent != null && intent.Extras != null)
            {
                var responseAction = intent.GetStringExtra("CallResponseAction");
                if (responseAction != null)
                {
                    PerformClickAction(responseAction);
                }
            }
        }

        private void PerformClickAction(string action)
        {
            Logger.Info("VoipNotificationButtonsActionReceiver action = {0}", action);
            var voipManager = Mvx.IoCProvider.Resolve<IVoipManager>();
            // Answers only when a call is active and has an ID; otherwise the notification is just
            // removed.
            if (action.Equals("CallAcceptAction"))
            {
                if (voipManager == null || !voipManager.IsInCall() || voipManager.ActiveCall.CallID == null)
                {
                    StopService();
                    Logger.Warn("PerformAnswerCallAction: Something is null");
                    return;
                }

                // The callback only logs the outcome; the notification is cancelled right after
                // the request, without waiting for the callback.
                voipManager.AnswerCall(voipManager.ActiveCall, success =>
                {
                    if (success)
                    {
                        Logger.Info("VoipNotificationButtonsActionReceiver Call Accepted Succesfully");
                    }
                    else
                    {
                        Logger.Info("VoipNotificationButtonsActionReceiver Failed to accept call");
                    }
                });
                StopService();
            }
            else if (action.Equals("CallRejectAction"))
            {
                var voipCloudWrapper = Mvx.IoCProvider.Resolve<IVoipCloudWrapper>();
                Logger.Trace("PerformEndCallAction");
                if (!voipManager.IsInCall())
                {
                    StopService();
                    Logger.Warn("PerformEndCallAction: ActiveCall is null (WARNING)");
                    return;
                }
                // Ends the call only if the active call's ID matches the UUID of the connection
                // the connection service currently holds.
                if (!voipManager.ActiveCall.CallID.Equals(VoipCallConnectionService.CurrentVoipCallConnection.CallUuid))
                {
                    StopService();
                    Logger.Error("PerformEndCallAction: CallID does not match (ERROR)");
                    return;
                }
                // When the call was never connected, the cloud is told it was declined before the
                // system is asked to end it; the returned task is not awaited.
                if (!voipManager.IsConnected)
                {
                    voipCloudWrapper.ReportCallRejectedAsync(voipManager.ActiveCall, TAAppRejectedReasonCode.TAAppRejectedReasonCodeDeclined);
                }
                voipManager.RequestSystemToEndCall();
                StopService();
            }
            else if (action.Equals("CallHangUp"))
            {
                // Hang up leaves the notification in place; nothing is cancelled here.
                voipManager.RequestSystemToEndCall(); 
            }
        }

        private void StopService()
        {
            VoipNotificationPresenter.ForceCancelNotifications();
        }
    }
}
