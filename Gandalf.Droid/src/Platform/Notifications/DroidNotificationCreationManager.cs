/*
 * Posts local Android notifications through the shared notification manager interface, but only
 * while the app is inactive or unfocused. CreateSimpleNotification posts a tappable notice that
 * reopens MainActivity with its id as an intent extra. CreateFavoriteActivationNotification
 * registers two broadcast receivers for a favorite, then posts a notice whose tap broadcasts the
 * activate action. The receivers live in static fields, so whichever one fires can unregister
 * both, dismiss the notice and pass the choice to the favorite location manager resolved from
 * MvvmCross.
 */
using Android.App;
using Android.Content;
using AndroidX.Core.App;
using Microsoft.Maui.ApplicationModel;
using MvvmCross;
using CyveZo.App.Common.Logging;
using Gandalf.Droid;
using Gandalf.Favorites;
using Gandalf.Managers.NotificationPermission;
using Log = CyveZo.XPlatform.CloudCommonData.Infrastructure.Logging.Log;
using Microsoft.Maui.Devices;
using Plugin.Geofence;
using CyveZo.App.Model.Managers;

namespace Gandalf.Droid.Platform.Notifications
{
    public class DroidNotificationCreationManager : INotificationCreationManager
    {
        private static readonly ILogger logger = LogProvider.LogManager.GetLogger<DroidNotificationCreationManager>();
        private readonly IAppStateManager _appStateManager;
        private readonly Context _context;
        /// <summary>
        /// Broadcast actions shared by the IntentFilters, the notification's pending intent and the
        /// switch in OnReceive.
        /// </summary>
        private const string ACTION_ACTIVATE = @"dk.galrolia.ActivateFavourite";
        private const string ACTION_DONT_ACTIVATE = @"dk.galrolia.dontActivateFavourite";
        /// <summary>
        /// Notification id that CreateSimpleNotification posts under a per-call tag and that
        /// NotificationReceiver cancels.
        /// </summary>
        private const int NotificationId = 132;
        /// <summary>
        /// Static so that NotificationReceiver, whichever instance receives the broadcast, can
        /// reach and unregister both receivers.
        /// </summary>
        private static NotificationReceiver _activateFavourite;
        private static NotificationReceiver _dontActivateFavourite;



        public DroidNotificationCreationManager(IAppStateManager appStateManager)
        {
            _appStateManager = appStateManager ?? throw new System.ArgumentNullException(nameof(appStateManager));
            _context = Android.App.Application.Context;
        }

        /// <summary>
        /// True when either flag is false. For example, an app that is active but unfocused counts
        /// as background and still gets notifications.
        /// </summary>
        public bool IsAppInBackground => !_appStateManager.IsAppActive || !_appStateManager.IsAppFocused;

        /// <summary>
        /// One thing to inform the user about that something new is ready
        /// </summary>
        /// <param name="notificationId">Used to determine which notification was pressed by the user, and what to do</param>
        public bool CreateSimpleNotification(string title, string body, string notificationId)
        {
            // If using platform notifications and local notifications, local notifications should be used if within foreground.
            if (!string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(body) && !string.IsNullOrEmpty(notificationId) && IsAppInBackground)
            {
                // The tap opens MainActivity with the id as an extra.
                Intent resultIntent = new Intent(_context, typeof(MainActivity));
                // ClearTop with SingleTop lets an already running MainActivity at the top receive
                // the intent, instead of a new instance being stacked.
                resultIntent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
                // Key and value are both the id, so MainActivity can test for the id by its key
                // alone.
                resultIntent.PutExtra(notificationId, notificationId);
                var builder = new NotificationCompat.Builder(_context, NotificationChannelHelper.DefaultChanelId)
                    .SetAutoCancel(true)
                    .SetSmallIcon(Resource.Mipmap.ic_launcher_50)
                    .SetContentTitle(title)
                    .SetContentText(body)
                    .SetContentIntent(PendingIntent.GetActivity(_context, 0, resultIntent, PendingIntentFlags.Immutable));
                var notificationManager = (NotificationManager)_context.GetSystemService(Context.NotificationService);
                // Ensures the default channel exists before posting, since on Android 8 and later
                // a notification for a missing channel is not shown.
                notificationManager.CreateGnChannel(_context);
                // The id is the notification's tag, so each id keeps one notification.
                notificationManager.Notify(notificationId, NotificationId, builder.Build());
                return true;
            }
            return false;
        }


        public bool CreateFavoriteActivationNotification(Favorite favorite)
        {
            // Returns false without registering anything when there is no favorite or when the app
            // is in the foreground.
            if (favorite == null || !IsAppInBackground) return false;

            // Both receivers carry the same favorite id, which is the favorite the chosen action
            // is applied to.
            _activateFavourite = new NotificationReceiver(favorite.Id);
            _context.RegisterReceiver(_activateFavourite, new IntentFilter(ACTION_ACTIVATE));
            _dontActivateFavourite = new NotificationReceiver(favorite.Id);
            _context.RegisterReceiver(_dontActivateFavourite, new IntentFilter(ACTION_DONT_ACTIVATE));
            SendNotification();
            return true;
        }

        private void SendNotification()
        {
            // The title comes from the app_name string resource, and the text comes from the
            // shared localized strings.
            var text = Resources.Strings.FavoriteEnteredRegionLocalNotification;
            var title = _context.Resources.GetString(Resource.String.app_name);

            Intent resultIntent = new Intent(_context, typeof(MainActivity));
            resultIntent.AddFlags(ActivityFlags.ClearTop);
            // Tapping the notice sends the activate broadcast rather than opening an activity;
            // this pending intent is identified by request code 0 and the action string.
            var yesPendingIntent = PendingIntent.GetBroadcast
                (_context,
                0,
                new Intent(ACTION_ACTIVATE),
                PendingIntentFlags.Immutable);

            NotificationCompat.BigTextStyle notificationTextStyle = new NotificationCompat.BigTextStyle()
                .BigText(text);
            notificationTextStyle.SetBigContentTitle(title);
            notificationTextStyle.BigText(text);
            var builder = new NotificationCompat.Builder(_context, NotificationChannelHelper.DefaultChanelId)
                .SetAutoCancel(true) // dismiss the notification from the notification area when the user clicks on it
                .SetSmallIcon(Resource.Mipmap.ic_launcher_50) // This is the icon to display
                .SetContentText(text) // the message to display.
                .SetPriority(NotificationCompat.PriorityMax)
                .SetStyle(notificationTextStyle)
                .SetContentIntent(yesPendingIntent);
            var notificationManager = (NotificationManager)_context.GetSystemService(Context.NotificationService);
            notificationManager.CreateGnChannel(_context);
            // Posted with a fixed id and no tag, so a second favorite notice replaces the first.
            notificationManager.Notify(100, builder.Build());
        }

        /// <summary>
        /// One-shot receiver tied to a favorite id. The first broadcast it gets tears down both
        /// registered receivers and then acts on the favorite.
        /// </summary>
        internal class NotificationReceiver : BroadcastReceiver
        {
            private readonly int _favoriteId;

            public NotificationReceiver(int favoriteId)
            {
                _favoriteId = favoriteId;
            }

            public override void OnReceive(Context context, Intent intent)
            {
                var msg = intent.Action;
                // Unregistering both receivers, not just this one, stops the other from reacting
                // later. The fields are nulled so that a second broadcast skips this step.
                if (_activateFavourite != null)
                {
                    context?.UnregisterReceiver(_activateFavourite);
                    _activateFavourite = null;
                }
                if (_dontActivateFavourite != null)
                {
                    context?.UnregisterReceiver(_dontActivateFavourite);
                    _dontActivateFavourite = null;
                }
                logger.Trace("DroidLocation :  {0}", msg);
                using (var notificationManager = context.GetSystemService(Context.NotificationService) as NotificationManager)
                {
                    if (notificationManager != null)
                    {
                        notificationManager.Cancel(NotificationId);
                    }

                    // Resolved at receive time from the MvvmCross container, so the container must
                    // be set up when the broadcast arrives.
                    var favoriteLocationManager = Mvx.IoCProvider.Resolve<IFavoriteLocationManager>();

                    switch (msg)
                    {
                        case ACTION_ACTIVATE:
                            favoriteLocationManager.FavoriteRegionEnteredChangeProgram(_favoriteId);
                            break;
                        case ACTION_DONT_ACTIVATE:
                            favoriteLocationManager.FavoriteRegionEnteredChangeProgramCancel(_favoriteId);
                            break;
                        // Any other action opens the favorite dialog instead of changing or
                        // cancelling the program.
                        default:
                            favoriteLocationManager.FavoriteRegionEnteredDialog(_favoriteId);
                            break;
                    }
                }

            }

        }
    }
}
