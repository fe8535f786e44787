/*
 * Process-wide Android application object that initializes platform singletons, logging, culture,
 * MAUI and MvvmCross in OnCreate. It then registers itself and an app-state callback for activity
 * lifecycle events and observes process lifecycle to track IsAppInForeground. The activity
 * callbacks reset startup when MainActivity is destroyed, and on every resume they may redirect a
 * stale live-support screen to the splash screen, send ADL data and notify the ROS notification
 * helper.
 */
using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using AndroidX.Lifecycle;
using Gandalf.Droid.Areas.Main;
using Gandalf.Droid.Platform.Notifications;
using Gandalf.ROS;
using Gandalf.Managers;
using Gandalf.Managers.VoipManager;
using Gandalf.Utils;
using Java.Interop;
using MvvmCross;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;
using CyveZo.App.Model.Droid.Managers;
using CyveZo.App.Model.Managers;

namespace Gandalf.Droid
{
    [Application]
    public class GandalfApplication : Application, Application.IActivityLifecycleCallbacks, ILifecycleObserver
    {
        public static bool IsAppInForeground { get; private set; }

        private ILogger _logger;

        /// <summary>
        /// Constructor used by the Xamarin runtime when it wraps an existing Java instance through
        /// a JNI handle.
        /// </summary>
        public GandalfApplication(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public GandalfApplication()
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();

            Platform.PlatformSingletons.Init();

            _logger = LogProvider.LogManager.GetLogger<GandalfApplication>();

            Platform.Language.Language.MapDeprecatedISOCodesToCurrentCulture();

            LocalizationCultureInfoUtilities.Instance.UpdateCultureInfoIfRequired();

            Microsoft.Maui.ApplicationModel.Platform.Init(this);

            // MvvmCross setup must finish here, because the Resolve call below and the activity
            // callbacks depend on the IoC container being ready.
            MvvmCross.Platforms.Android.Core.MvxAndroidSetupSingleton.EnsureSingletonAvailable(this)
                .EnsureInitialized();

            RegisterActivityLifecycleCallbacks(this);
            RegisterActivityLifecycleCallbacks(new AppStateActivityLifecycleCallbacks(Mvx.IoCProvider.Resolve<IAppStateManager>()));
            // Process lifecycle OnStart/OnStop fire for the app as a whole, not per activity, so
            // the flag below reflects whether any activity is visible.
            ProcessLifecycleOwner.Get().Lifecycle.AddObserver(this);
        }

        [Export, Lifecycle.Event.OnStop]
        public void OnAppBackgrounded()
        {
            IsAppInForeground = false;
        }

        [Export, Lifecycle.Event.OnStart]
        public void OnAppForegrounded()
        {
            IsAppInForeground = true;
        }


        public void OnActivityCreated(Activity activity, Android.OS.Bundle savedInstanceState)
        {
        }

        public void OnActivityDestroyed(Activity activity)
        {
            if (activity is MainActivity mainActivity)
            {
                // Destroying MainActivity resets and re-initializes the startup service.
                Mvx.IoCProvider.Resolve<Services.IStartupService>().ResetAndInit();
            }
        }

        public void OnActivityPaused(Activity activity)
        {
        }

        public void OnActivityResumed(Activity activity)
        {
            // A resumed live-support call screen with no active call is replaced by the splash
            // screen; execution still continues to the checks below for the finished activity.
            if (activity is Areas.Personal.LiveSupport.LiveSupportCallActivity &&
                !Mvx.IoCProvider.Resolve<IVoipManager>().IsInCall())
            {
                StartSplashScreen();
                activity.Finish();
            }

            // Every resumed activity except the splash screen triggers the ADL data check.
            if (activity is Gandalf.Droid.Areas.Main.SplashScreenActivity == false)
            {
                _logger.Info("Resumed activity {0}, will send ADL data if needed", activity.GetType().FullName);
                Mvx.IoCProvider.GetSingleton<ADLManager>().SendADLDataIfNeeded();
            }

            RosNotificationHelper.HandleAppActivated();
        }

        public void OnActivitySaveInstanceState(Activity activity, Android.OS.Bundle outState)
        {
        }

        public void OnActivityStarted(Activity activity)
        {
        }

        public void OnActivityStopped(Activity activity)
        {
        }

        void StartSplashScreen()
        {
            var intent = new Intent(this, typeof(Gandalf.Droid.Areas.Main.SplashScreenActivity));
            // NewTask is required because the intent is started from the application context, and
            // ClearTask removes the activities already in the task.
            intent.AddFlags(ActivityFlags.NoAnimation | ActivityFlags.NewTask | ActivityFlags.ClearTask);
            StartActivity(intent);
        }
    }
}
