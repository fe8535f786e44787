/*
 * Handles an activity intent that carries a remote-session push. It dismisses the pending
 * remote-session notification and parses the intent extras; for a known type, it passes them to
 * RosNotificationHelper with itself as the app-state reporter. The type, message and RSR id extras
 * are then removed, so passing the same intent in again parses as NotSupported and returns false.
 * Any failure is logged and reported as false.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Gandalf.ROS;
using MvvmCross;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model.Managers;
using System;

namespace Gandalf.Droid.Platform.Notifications
{
    public class DroidROSIntentNotification : IApplicationStateReporter
    {
        public DroidROSIntentNotification(IAppStateManager appStateManager)
        {
            _appStateManager = appStateManager;
        }

        public bool TryHandleIntent(Intent intent, Android.Content.Context context)
        {
            try
            {
                if (intent == null) { return false; }

                var notificationManager = context.GetSystemService(Android.Content.Context.NotificationService) as NotificationManager;
                // The notification is cancelled before parsing, so it is dismissed even when the
                // extras turn out to be invalid.
                notificationManager.Cancel(Resource.Id.REQUEST_REMOTE_SESSION_NOTIFICATION_ID);
                notificationManager.Dispose();

                AndroidRosRemoteNotificationInfo remoteNotificationResult = AndroidRosRemoteNotificationInfo.Parse(intent.Extras);

                if (!remoteNotificationResult.IsValid) { return false; }

                RosNotificationHelper.HandleNotification(this, remoteNotificationResult, intent.Action, enable: true);

                TryClearIntentExtras(intent);

                return true;
            }
            catch (Exception exception)
            {
                logger.Error(exception, "DroidROSIntentNotification.HandleIntentNotification failed!");
                return false;
            }
        }

        private void TryClearIntentExtras(Intent intent)
        {
            intent?.RemoveExtra(AndroidRosRemoteNotificationInfo.MessageDataType);
            intent?.RemoveExtra(AndroidRosRemoteNotificationInfo.messageKeyType);
            intent?.RemoveExtra(AndroidRosRemoteNotificationInfo.RsrIdKey);
        }

        #region Static members and private values

        private static readonly ILogger logger = LogProvider.LogManager.GetLogger<DroidROSIntentNotification>();
        private readonly IAppStateManager _appStateManager;
        #endregion // Static members and private values

        /// <summary>
        /// Answers the reporter interface directly from the injected app state manager.
        /// </summary>
        public bool IsApplicationActive => _appStateManager.IsAppActive;
    }
}
