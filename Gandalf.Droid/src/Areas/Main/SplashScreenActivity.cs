/*
 * Shows the launcher splash screen, optionally plays a logo sound, and delays the MvvmCross app
 * start by five seconds unless the main screen was already shown. OnCreate resolves the navigation
 * and persistence singletons and handles the launching intent: app-deprecation notifications, ROS
 * notification intents, and deep-link URIs whose cfg query value reconfigures logging. If the app
 * already has a task and this is a plain launcher or ROS-notification relaunch, the activity
 * finishes at once. Otherwise it registers itself as a global layout listener on the splash view,
 * so the animation and sound begin only after the first layout pass and only while the entry flow
 * is unfinished.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Media;
using Android.Net;
using Android.Net.Wifi;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.ConstraintLayout.Widget;
using CyveZo.App.Common;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;
using CyveZo.App.Model.Configuration;
using CyveZo.App.Model.HearingDevice;
using CyveZo.App.Model.Managers;
using CyveZo.App.Model.Product;
using CyveZo.App.Persistence;
using Persistence;
using CyveZo.Extensions;
using CyveZo.ViewModels.Base;
using CyveZo.ViewModels.Settings;
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Gandalf.AppDeprecation;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Platform.Notifications;
using Gandalf.Managers;
using Gandalf.Managers.StartupManager.Rules;
using Gandalf.ROS;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;
using Xamarin.Jetbrains.Annotations;
using Gandalf.Extensions;
using Gandalf.Droid.Platform;
using Gandalf.Droid.DeeplinkRouting;
using Gandalf.Managers.LoggingManager;
using System.Collections.Generic;
using static Android.Views.ViewTreeObserver;
using ILogger = CyveZo.App.Common.Logging.ILogger;
using AudioDeviceType = Android.Media.AudioDeviceType;
using Java.Lang;

namespace Gandalf.Droid.Areas.Main
{
    /// <summary>
    /// NoHistory keeps this activity out of the back stack. The intent filter accepts browsable
    /// VIEW intents for the declared scheme, host and path prefix, and HandleIntent reads the query
    /// of those URIs.
    /// </summary>
    [Activity(Label = "@string/app_name", MainLauncher = true, NoHistory = true, Theme = "@style/DarkTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    [IntentFilter(new[] { Intent.ActionView }, Categories = new[] {
        Intent.CategoryBrowsable,
        Intent.CategoryDefault },
        DataScheme = "obrenixcfg",
        DataHost = "dk.galrolia.gandalf.bt.config",
        DataPathPrefix = "/configuration",
        AutoVerify = true)]
    public class SplashScreenActivity : MvxStartActivity, IOnGlobalLayoutListener
    {

        // Resolved as a singleton in OnCreate and not used elsewhere in this class.
        private IMvxNavigationService _navigationService;
        // Resolved in OnCreate before any layout callback, because IsEntryFlowCompleted reads from
        // it.
        private IPersistenceManager _persistenceManager;
        private WelcomeSplash _splashControl;
        // Holds the player last created by PlaySound, and OnStop releases it.
        private MediaPlayer _mediaPlayer;
        // Players created by PlaySound; OnStop removes the released one.
        private readonly HashSet<MediaPlayer> _activePlayers = new HashSet<MediaPlayer>();
        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<SplashScreenActivity>();
        private DroidROSIntentNotification _droidROSNotification;

        // Passes 0 to the base constructor; OnCreate sets the content view explicitly instead.
        public SplashScreenActivity() : base(0)
        {
        }

        protected override void OnCreate(Bundle bundle)
        {

            base.OnCreate(bundle);

            SetContentView(Resource.Layout.main_view_welcome_splash);

            _navigationService = Mvx.IoCProvider.GetSingleton<IMvxNavigationService>();
            _persistenceManager = Mvx.IoCProvider.GetSingleton<IPersistenceManager>();
            // Built before HandleIntent, which hands the intent to it.
            _droidROSNotification = new DroidROSIntentNotification(Mvx.IoCProvider.Resolve<IAppStateManager>());

            // The returned task is not awaited, so OnCreate continues as soon as HandleIntent
            // reaches its first incomplete await.
            HandleIntent();

            // Not being task root means another activity of the app already owns the task. Because
            // && binds tighter than ||, the test reads as (launcher category and MAIN action) or
            // the ROS message-type extra. Either one closes the splash and leaves the existing
            // task in front.
            if (!IsTaskRoot)
            {
                if(Intent.HasCategory(Intent.CategoryLauncher) && Intent.Action != null && Intent.Action.Equals(Intent.ActionMain) || Intent.HasExtra(RosRemoteNotificationInfo.messageKeyType)) 
                {
                    Finish();
                    return;
                }
            }

            _splashControl = FindViewById<WelcomeSplash>(Resource.Id.welcome_splash);

            // Init must find the child views before the layout callback calls StartAnimation on
            // them.
            _splashControl.Init();
            _splashControl.ViewTreeObserver.AddOnGlobalLayoutListener(this);

            // The task is discarded; the override below only schedules work and returns a
            // completed task.
            RunAppStartAsync(bundle);
        }

        // Defers the base app start by 5000 ms through the splash view's message queue. When
        // MainScreenRule.DidShowMainScreen is already true, the base start is never scheduled
        // here, and the method returns immediately in both cases.
        protected override Task RunAppStartAsync(Bundle bundle)
        {
            if (!Gandalf.Managers.StartupManager.Rules.MainScreenRule.DidShowMainScreen)
            {
                lock (_splashControl)
                {
                    _splashControl.PostDelayed(() => base.RunAppStartAsync(bundle), 5000);
                }
            }

            return Task.CompletedTask;
        }

        // Releases the sound player when the activity stops, whether or not playback finished.
        protected override void OnStop()
        {
            if (_mediaPlayer != null)
            {
                _mediaPlayer.Release();
                _activePlayers.Remove(_mediaPlayer);
            }

            base.OnStop();
        }

        protected override void OnResume()
        { 
            base.OnResume();

            // When returning after the main screen has been shown, stops the startup manager and
            // sets ShowMainScreen.
            if (Gandalf.Managers.StartupManager.Rules.MainScreenRule.DidShowMainScreen)
            {
                Mvx.IoCProvider.GetSingleton<IStartupManager>().Stop();
                Gandalf.Managers.StartupManager.Rules.MainScreenRule.ShowMainScreen = true;
            }
        }

        // Plays only when the device reports audio output and has a built-in speaker among its
        // output devices, so nothing plays through headsets alone. The sound uses media usage with
        // the notification legacy stream type.
        private void PlaySound()
        {
            if (!PackageManager.HasSystemFeature(PackageManager.FeatureAudioOutput))
            {
                return;
            }

            // Requires API 23 (Android 6.0)
            var devices = ((AudioManager)GetSystemService(AudioService))?.GetDevices(GetDevicesTargets.Outputs);

            // GetDevices can yield null here when the AudioManager service is unavailable, thanks
            // to the ?. operator.
            if (devices == null)
            {
                return;
            }

            if (devices.Any(device => device.Type == AudioDeviceType.BuiltinSpeaker))
            {
                var attributes = new AudioAttributes.Builder()
                    .SetUsage(AudioUsageKind.Media)
                    .SetLegacyStreamType(Stream.Notification)
                    .Build();

                // Requires API 21 (Lollipop, Android 5.0)
                _mediaPlayer = MediaPlayer.Create(this, Resource.Raw.logo_sound, attributes, 1);
                _activePlayers.Add(_mediaPlayer);

                _mediaPlayer.Start();
            }
        }

        // Runs on the first layout pass of the splash view. The animation and the sound (when the
        // configured flag equals the string "1") run only before the entry flow is completed. The
        // listener is then removed, so this body runs once per registration.
        public void OnGlobalLayout()
        {
            if (!IsEntryFlowCompleted)
            {
                _splashControl.StartAnimation(); 
                if (global::Resources.CommonConfig.SoundsEnabled == "1")
                {
                    PlaySound();
                }
            }

            _splashControl.ViewTreeObserver.RemoveOnGlobalLayoutListener(this);
        }

        // Reads the persisted user setting under the entry-flow-completed key.
        bool IsEntryFlowCompleted => _persistenceManager.GetUserSettingAsBool("settings.entry.flow.completed");

        protected override void OnNewIntent(Intent intent)
        {
            // Replaces the activity's Intent first, because HandleIntent reads the Intent property
            // rather than a parameter.
            Intent = intent;
            HandleIntent();

            base.OnNewIntent(intent);
        }

        // Dispatches the current intent to the deprecation handler, when it carries the
        // deprecation extra, and to the ROS notification helper. It then looks for a cfg value in
        // the data URI's query and applies its logging settings. A null intent or an intent
        // without data ends after the ROS step.
        private async Task HandleIntent()
        {
            Logger.Trace("Handle Intent");
            var intent = Intent;

            if (Intent != null && Intent.HasExtra("AppDeprecatedNotificationIntentExtra"))
            {
                Mvx.IoCProvider.Resolve<IAppDeprecated>().HandleNotification();
            }

            _droidROSNotification.TryHandleIntent(intent, this);

            var uri = intent?.Data;
            if (uri == null)
            {
                Logger.Trace("No URI launch");
                return;
            }

            // The query is split only on '='. For example, "cfg=abc" becomes ["cfg", "abc"], and
            // "abc" is URL-decoded as the configuration data. A missing query gives one empty
            // part, so the loop finds nothing.
            var queryParts = (uri.Query ?? string.Empty).Split('=');

            Logger.Trace("Query " + (uri.Query ?? "<none>"));

            for (int i = 0; i < queryParts.Length; i++)
            {
                // The bounds check skips a trailing "cfg" with no value after it. Each matching
                // pair is loaded and applied in order.
                if (queryParts[i] == "cfg" && i + 1 < queryParts.Length)
                {
                    string data = WebUtility.UrlDecode(queryParts[i + 1]);
                    // Awaits the ConfigurationManager singleton, then loads the configuration from
                    // the decoded text. The console, file and level logging settings are applied
                    // at once.
                    ConfigurationData config = (await Singleton.Get<ConfigurationManager>()).Load(data);
                    Logger.Trace($"Changed logging state {config.LogToConsole} {config.LogToFile} {config.LogLevel} {config.ClearAllLogFiles}");
                    PlatformSingletons.LoggingManager.UpdateLoggingState(config.LogToConsole, config.LogToFile, config.LogLevel);
                    // Log files of the app component type are cleared only when the configuration
                    // asks for it.
                    if (config.ClearAllLogFiles)
                    {
                        PlatformSingletons.LoggingManager.ClearAllLogFiles(LogType.CyveZoAppComponent);
                    }
                }
            }
        }
    }
}
