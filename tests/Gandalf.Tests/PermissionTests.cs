using Android.App;
using CyveZo.App.Model;
using Gandalf.Droid.Platform.Permissions;
using Gandalf.Droid.Shared.Base;
using Gandalf.Managers;
using Gandalf.Managers.NotificationPermission;
using Gandalf.Managers.StartupManager.Rules;
using Gandalf.ViewModels.Permissions;
using Microsoft.Maui.ApplicationModel;
using MvvmCross;
using Xunit;

namespace Gandalf.Tests
{
    [Collection(nameof(RunningApp))]
    public class PermissionTests
    {
        /// <summary>
        /// A new user whose phone has not yet granted notifications taps "Let's get started": the
        /// entry flow shows the notification page in its root activity; allowing there goes on to
        /// the pairing wizard (the user then pairs the demo instruments again).
        /// </summary>
        [Fact]
        public void WithNotificationsNotYetGrantedTheEntryFlowShowsTheNotificationPageAndGoesOnToThePairingWizard()
        {
            using var paired = new PairedDemoInstruments();
            Permissions.SetStatus<PostNotifications>(PermissionStatus.Denied);
            try
            {
                Mvx.IoCProvider.Resolve<IConnectionManager>().ForgetSystem(true);
                _ = Mvx.IoCProvider.Resolve<IStartupManager>().Start();
                paired.TapLetsGetStarted();

                paired.Shown<AllowNotificationsPermissionViewModel>();
                Assert.IsType<BaseStandardRootActivity>(ShownScreen.Top);
                Assert.True(ShownScreen.Shows("NudgingNotificationTitle"));
                Assert.False(Mvx.IoCProvider.Resolve<INotificationPermissionManager>().PermissionIsDecided().Result);

                // The user allows notifications when Android asks.
                Permissions.SetStatus<PostNotifications>(PermissionStatus.Granted);
                ShownScreen.Tap("EntryflowButtonContinue");

                paired.PairThroughWizard();
                Assert.True(Mvx.IoCProvider.Resolve<INotificationPermissionManager>().PermissionIsDecided().Result);
            }
            finally
            {
                Permissions.SetStatus<PostNotifications>(PermissionStatus.Granted);
            }
        }

        /// <summary>
        /// With location allowed only while the app is in use, the location rule shows the location
        /// page in its root activity; going to the settings there, where the user allows it all the
        /// time, closes the page and ends the rule, back on the main screen.
        /// </summary>
        [Fact]
        public void TheLocationRuleShowsTheLocationPageUntilTheUserAllowsLocationAllTheTime()
        {
            Android.OS.Looper.PrepareMainLooper();
            const string background = "android.permission.ACCESS_BACKGROUND_LOCATION";
            Permissions.SetStatus(background, PermissionStatus.Denied);
            try
            {
                var rule = Mvx.IoCProvider.Resolve<IStartupManager>().GetRule<LocationPermissionRule>();
                Assert.True(rule.IsMatchAsync().Result);
                var execution = rule.ExecuteAsync();

                Assert.True(RunningApp.PumpUntil(() => ShownScreen.Top is BaseStandardRootActivity && ShownScreen.Shows("LocationPermissionsHeader")));
                Permissions.SetStatus(background, PermissionStatus.Granted);
                ShownScreen.Tap("ErrorGettingGoToSettingsButtonText");

                Assert.True(RunningApp.PumpUntil(() => execution.IsCompleted && ShownScreen.Top is Gandalf.Droid.MainActivity));
                Assert.Equal(PermissionStatus.Granted, Permissions.CheckStatusAsync<Permissions.LocationAlways>().Result);
                Assert.False(rule.IsMatchAsync().Result);
            }
            finally
            {
                Permissions.SetStatus(background, PermissionStatus.Granted);
            }
        }
    }
}
