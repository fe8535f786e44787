/*
 * Android broadcast receiver that runs after the app's own package is replaced. It resolves the
 * app-deprecation service from the MvvmCross container. When the installed version counts as
 * deprecated, it sends a notification and starts the scheduled notifications.
 */
using Android.App;
using Android.Content;
using Gandalf.AppDeprecation;
using MvvmCross;
using CyveZo.App.Common.Logging;
using System;

namespace Gandalf.Droid.Platform
{
    /// <summary>
    /// Exported so that the system can deliver the MY_PACKAGE_REPLACED broadcast to it.
    /// </summary>
    [BroadcastReceiver(Exported = true)]
    [IntentFilter(new string[] { "android.intent.action.MY_PACKAGE_REPLACED" })]
    public class PackageReplaceReceiver : BroadcastReceiver
    {
        static readonly ILogger Logger = LogProvider.LogManager.GetLogger<PackageReplaceReceiver>();

        public override void OnReceive(Context context, Intent intent)
        {
            Logger.Debug("PackageReplaceReceiver OnReceive was triggered from broadcast receiver action: android.intent.action.MY_PACKAGE_REPLACED", new object[] { });
            // The debug message is written before this check, so a call with a null context or
            // intent still leaves a log line but skips the deprecation check.
            if (context is null || intent is null)
                return;

            CheckAppDeprecated();
        }

        /// <summary>
        /// Check for deprecated version; if this version is deprecated, send a notification
        /// and start the scheduled notifications
        /// </summary>
        void CheckAppDeprecated()
        {
            try
            {
                var appDeprecated = Mvx.IoCProvider.Resolve<IAppDeprecated>();
                if (!appDeprecated.IsDeprecated())
                    return;

                appDeprecated.SendNotification();
                appDeprecated.StartScheduledNotifications();

            }
            catch (System.Exception ex)
            {
                // Any exception from resolving or calling the service is logged at debug level and
                // swallowed, so OnReceive never throws from here.
                Logger.Debug($"PackageReplaceReceiver failed to process CheckAppDeprecated, with error: {ex.Message}", new object[] { });
            }
        }
    }
}
