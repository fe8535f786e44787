/*
 * Broadcast receiver for the rate-later choice. It dismisses the remote-session notification, then
 * asks the fitting-rating repository, fetched as a MvvmCross singleton, to remind the user another
 * time.
 */
using Android.App;
using Android.Content;
using MvvmCross;
using CyveZo.App.Common.Logging;
using Gandalf.Custom.BLE.Reporting;
using Gandalf.Extensions;
using Gandalf.ROS;
using Gandalf.ViewModels.FittingRating;

namespace Gandalf.Droid.Platform.Notifications
{
    [BroadcastReceiver(Enabled = true)]
    public class NotificationRateLaterReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            NotificationManager notificationManager = NotificationManager.FromContext(context);
            // Cancelled before the repository call, so the notice goes away even if that call
            // throws.
            notificationManager.Cancel(Resource.Id.REQUEST_REMOTE_SESSION_NOTIFICATION_ID);
            notificationManager.Dispose();

            var action = intent.Action;

            // Alert receiver that we want to rate later
            MvvmCross.Mvx.IoCProvider
                .GetSingleton<IFittingRatingRepository>()
                .RemindAnotherTime();
        }
    }
}
