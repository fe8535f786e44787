// Stand-in for Microsoft.Maui Essentials: Microsoft.Maui.ApplicationModel.Platform, following the Android activities to know the current one.
using Android.App;
using Android.OS;

namespace Microsoft.Maui.ApplicationModel
{
    public static class Platform
    {
        static readonly ActivityTracker tracker = new ActivityTracker();

        public static Activity CurrentActivity => tracker.Current;

        /// <summary>Follows the application's activities from now on.</summary>
        public static void Init(Application application)
        {
            application.UnregisterActivityLifecycleCallbacks(tracker);
            application.RegisterActivityLifecycleCallbacks(tracker);
        }

        public static void Init(Activity activity, Bundle bundle)
        {
            tracker.Current = activity;
            if (activity?.Application != null)
                Init(activity.Application);
        }

        /// <summary>The answers Android hands an activity become the permission state that later checks read.</summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            // Only records a status per permission name and ignores the request code, unlike MAUI,
            // which uses the code to finish the pending permission request.
            for (int i = 0; i < permissions.Length && i < grantResults.Length; i++)
                Permissions.SetStatus(permissions[i], grantResults[i] == Android.Content.PM.Permission.Granted ? PermissionStatus.Granted : PermissionStatus.Denied);
        }

        sealed class ActivityTracker : Java.Lang.Object, Application.IActivityLifecycleCallbacks
        {
            public Activity Current { get; set; }

            public void OnActivityCreated(Activity activity, Bundle savedInstanceState) => Current = activity;
            public void OnActivityStarted(Activity activity) { }
            public void OnActivityResumed(Activity activity) => Current = activity;
            public void OnActivityPaused(Activity activity) { }
            public void OnActivityStopped(Activity activity) { }
            public void OnActivitySaveInstanceState(Activity activity, Bundle outState) { }

            public void OnActivityDestroyed(Activity activity)
            {
                if (Current == activity)
                    Current = null;
            }
        }
    }
}
