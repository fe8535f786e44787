/*
 * Bridges Android Telecom callbacks for one call into the app's IVoipManager, which is resolved
 * from the MvvmCross container inside each callback. Answering asks the manager to answer its
 * ActiveCall and then marks this connection active. Rejecting and disconnecting report a
 * disconnect cause and destroy the connection, and a local disconnect also asks the manager to end
 * the call. Once that end completes, the connection held in
 * VoipCallConnectionService.CurrentVoipCallConnection is disposed, so that static slot and the
 * manager's ActiveCall are the state shared with the rest of the VoIP code. Audio route changes
 * are re-raised through CallAudioStateChanged.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Telecom;

using MvvmCross.Plugin.Messenger;

using Gandalf.Classes;
using Gandalf.Classes.Messaging;
using CyveZo.App.Model;
using Resources;
using Gandalf.Managers.VoipManager;
using H.Mobile;
using Gandalf.Droid.Platform.Notifications;

namespace Gandalf.Droid.Platform.VoIP
{
    /// <summary>
    /// Telecom Connection for one live-assistance call; forwards system call actions to
    /// IVoipManager.
    /// </summary>
    public class VoipCallConnection : Connection
    {
        private static readonly CyveZo.App.Common.Logging.ILogger logger = CyveZo.App.Common.Logging.LogProvider.LogManager.GetLogger<VoipCallConnection>();

        public const int ForegroundServiceRequestCode = 1515;

        public const string VoipForegroundServiceTypeExtrasKey = "voip_foreground_service_type";

        public Guid CallUuid;

        /// <summary>
        /// Notifies the application of a new call audio state.
        /// </summary>
        public EventHandler<CallAudioState> CallAudioStateChanged;
        private IMvxMessenger _messenger;
        
        /// <summary>
        /// Used by the service to create calls; the JNI constructor below leaves _messenger unset.
        /// </summary>
        public VoipCallConnection() 
        {
            this._messenger = MvvmCross.Mvx.IoCProvider.Resolve<IMvxMessenger>();
        }

        /// <summary>
        /// Invoked by the Xamarin runtime when it wraps an existing Java peer, so no dependencies
        /// are resolved here.
        /// </summary>
        public VoipCallConnection(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public override void OnCallAudioStateChanged(CallAudioState state)
        {
            // If this wrapper has already been disposed, for example by the disposal at the end of
            // OnDisconnect, the exception is swallowed and subscribers are not notified.
            try
            {
                base.OnCallAudioStateChanged(state);
                logger.Info($"VoipCallConnection: OnCallAudioStateChanged {state}");

                CallAudioStateChanged?.Invoke(this, state);
            }
            catch (ObjectDisposedException) { }

        }

        public override void OnHold()
        {
            base.OnHold();

            logger.Info("VoipCallConnection: OnHold");
        }

        public override void OnUnhold()
        {
            base.OnUnhold();

            logger.Info("VoipCallConnection: OnUnhold");
        }

        public override void OnAnswer()
        {
            base.OnAnswer();
            logger.Info("VoipCallConnection: OnAnswer");
            // Resolved in each callback rather than stored, so the connection uses whichever
            // manager is registered when the call is answered.
            var voipManager = MvvmCross.Mvx.IoCProvider.Resolve<IVoipManager>();
            // Answers only when the manager already holds the active call this connection was
            // created for.
            if (voipManager != null && voipManager.IsInCall() && voipManager.ActiveCall.CallID != null)
            {
                // The callback only logs, and SetActive below runs whether the manager reports
                // success or failure, so Telecom sees the call as active either way.
                voipManager.AnswerCall(voipManager.ActiveCall, (success) =>
                {
                    if (success)
                    {
                        logger.Info("Call answered while there is another call ongoing in some other app. Call Accepted Succesfully");
                    }
                    else
                    {
                        logger.Error("Failed to accept call while there is another call ongoing in some other app.");
                    }
                });

                SetActive();
            }
            else
            {
                // Reached when no manager is registered, no call is active or its CallID is null;
                // the connection is then neither answered nor set active.
                logger.Warn("PerformAnswerCallAction: Something is null");
            }
        }

        public override void OnReject()
        {
            try
            {
                base.OnReject();
                logger.Info("VoipCallConnection: OnReject");
                // Rejected tells Telecom the user declined the incoming call, whereas OnDisconnect
                // reports Local for a hang-up.
                var disconnectCause = new DisconnectCause(Causes.Rejected);
                SetDisconnected(disconnectCause);

                // Make sure we don't call OnDisconnect again after destroying
                Destroy();
            }
            catch (ObjectDisposedException) { }
        }

        public override void OnDisconnect()
        {
            try
            {
                base.OnDisconnect();
                logger.Info("VoipCallConnection: OnDisconnect");
                var disconnectCause = new DisconnectCause(Causes.Local);
                SetDisconnected(disconnectCause);

                // Make sure we don't call OnDisconnect again after destroying
                Destroy();

                // Not awaited; the completion handler disposes the connection once the manager has
                // finished ending the call.
                MvvmCross.Mvx.IoCProvider.Resolve<IVoipManager>()
                            .EndCallAsync((success) =>
                            {
                                if (success)
                                {
                                    logger.Info("VoipCallConnection: OnDisconnect : Call ended successfully");
                                }
                                else
                                {
                                    logger.Info("VoipCallConnection: OnDisconnect : Failed to end call");
                                }

                                // Disposes whichever connection the service holds when the handler
                                // runs, through its Java.Lang.Object wrapper, rather than this
                                // instance directly.
                                logger.Info("VoipCallConnection: OnDisconnect : Will dispose connection");
                                ((Java.Lang.Object)VoipCallConnectionService
                                    .CurrentVoipCallConnection)
                                    .Dispose();

                                logger.Info("VoipCallConnection: OnDisconnect : Did dispose connection");
                            });

            }
            catch (Exception ex)
            {
                // Catches every exception, not only ObjectDisposedException as OnReject does, so a
                // failure while resolving the manager or starting the end is logged instead of
                // propagating out of the Telecom callback.
                logger.Error(ex, "Exception caught in OnDisconnect");
            }
        }

        public override void OnShowIncomingCallUi()
        {
            base.OnShowIncomingCallUi();

            logger.Info("VoipCallConnection: OnShowIncomingCallUi");

            // A new presenter is created for every show request.
            var manager = new VoipNotificationPresenter(MvvmCross.Mvx.IoCProvider.Resolve<IVoipManager>());

            manager.ShowIncomingNotification();
        }
    }
}
