/*
 * Reports whether this app's package is among the processes Android currently ranks as foreground,
 * by scanning every running process and its package list. Any exception is logged and the answer
 * falls back to false; this includes one thrown from a null process list.
 */
using System;
using Android.App;
using Android.Content;
using CyveZo.App.Common.Logging;

namespace Gandalf.Droid.Platform.Notifications
{
    public static class AppState
    {
        private static readonly ILogger logger = LogProvider.LogManager.GetLogger(typeof(AppState));

        public static bool IsInForeground(Context context)
        {
            bool isInForeground = false;

            try
            {
                ActivityManager activityManager = (ActivityManager)context.GetSystemService(Context.ActivityService);

                foreach (var process in activityManager.RunningAppProcesses)
                {
                    if (process.Importance == Importance.Foreground)
                    {
                        foreach (string activeProcess in process.PkgList)
                        {
                            // The loop keeps scanning after a match, but the flag is only ever set
                            // to true, so the result does not change.
                            if (activeProcess.Equals(context.PackageName))
                            {
                                isInForeground = true;
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                logger.Error(exception, "Exception thrown in AppState.IsInForeground.");
            }

            return isInForeground;
        }
    }
}
