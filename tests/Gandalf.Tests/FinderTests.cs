/*
 * Drives the finder for a user without background location: the permission status is faked with
 * Permissions.SetStatus, the Personal menu item opens the permission fragment, and once the status
 * is set to granted, its primary action opens FinderActivity. The test then waits until both the
 * meter's shown value and the left signal level change. The finally block resets the permissions,
 * backs out of the finder if it is on top and returns to the Home tab.
 */
using System.Linq;
using Android.App;
using Gandalf.Droid.Areas.Permissions;
using Gandalf.Droid.Areas.Personal.Finder;
using Gandalf.ViewModels;
using Microsoft.Maui.ApplicationModel;
using Xunit;

namespace Gandalf.Tests
{
    [Collection(nameof(RunningApp))]
    public class FinderTests
    {
        /// <summary>
        /// Without background location, "Find my hearing aids" opens the finder's permission
        /// screen; once the user grants it there, the finder opens by itself, and its demo signal
        /// meter moves.
        /// </summary>
        [Fact]
        public void GrantingLocationFromTheFindersPermissionScreenOpensTheFinderWhoseDemoMeterMoves()
        {
            Android.OS.Looper.PrepareMainLooper();
            const string background = "android.permission.ACCESS_BACKGROUND_LOCATION";
            // Denied first, so the menu item leads to the permission screen and not straight to
            // the finder.
            Permissions.SetStatus(background, PermissionStatus.Denied);
            try
            {
                Screen.TapPersonalMenuItem("MyCyvezoHearingAidMenuTitleFindMyHearingAid");
                var permission = Screen.Shown<DroidFinderBackgroundLocationPermissionRequestFlowFragment>();

                Permissions.SetStatus(background, PermissionStatus.Granted); // the user's answer to Android's prompt
                Screen.Tap(permission.View, permission.ViewModel.PrimaryAction);

                Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.Last() is FinderActivity));
                var finder = (FinderActivity)ActivityThread.Activities.Last();
                var meter = Screen.All<FinderProgress>(finder.FindViewById(Droid.Resource.Id.container)).First();
                var signal = finder.ViewModel.RViewModel;
                // Both starting values are taken together; the wait needs both to change, so a
                // meter moving while the level stays put fails.
                var (shown, level) = (meter.ProgressBarValue, signal.LeftRSSILevelValue);
                Assert.True(RunningApp.PumpUntil(() => meter.ProgressBarValue != shown && signal.LeftRSSILevelValue != level));
            }
            finally
            {
                // Reset first, so later tests see the default permissions even when an assertion
                // above failed.
                Permissions.Reset();
                (ActivityThread.Activities.Last() as FinderActivity)?.OnBackPressed();
                Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.Last() is Gandalf.Droid.MainActivity));
                Screen.Tap(Screen.Main.BottomMenu.HomeTab);
            }
        }
    }
}
