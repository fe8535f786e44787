/*
 * Opens tap control from the Personal menu and taps the right instrument's phone-calls switch
 * twice. It checks that AnswerCallsTapFeatureEnabled follows each tap and ends at its starting
 * value. The finally block leaves through the page's back action and returns to Home whatever
 * happened.
 */
using System.Linq;
using Android.App;
using Android.Views;
using CyveZo.App.Model;
using Gandalf.Droid.Areas.TapControl.Page;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.Droid.Shared.ViewControls.SwitchControl;
using Gandalf.ViewModels;
using MvvmCross;
using Xunit;

namespace Gandalf.Tests
{
    [Collection(nameof(RunningApp))]
    public class TapControlTests
    {
        /// <summary>
        /// Tap control, opened from the Personal tab, shows a section per instrument; its
        /// "phone calls" switch turns answering calls by a tap on and off on that instrument.
        /// </summary>
        [Fact]
        public void TapControlsPhoneCallsSwitchTurnsAnsweringByTapOnAndOff()
        {
            Android.OS.Looper.PrepareMainLooper();
            var right = Mvx.IoCProvider.Resolve<IHearingModel>().CurrentHearingSystem.Right;
            // Saved so the test holds whichever way the feature starts.
            var before = right.AnswerCallsTapFeatureEnabled;
            Screen.TapPersonalMenuItem("TapControlFeature");
            var page = Screen.Shown<TapControlFragment>();
            try
            {
                // Chooses the row by the item it is bound to; Single throws unless exactly one row
                // is bound to AnswerPhone.
                var phoneCalls = Screen.All<SettingsItemControl>(page.View).Single(c => c.DataContext == page.ViewModel.RightSection.AnswerPhone);
                var toggle = Screen.Find<SwitchControl>(phoneCalls);
                Assert.Equal(ViewStates.Visible, phoneCalls.Visibility);
                Assert.Equal(before, toggle.Checked);

                Screen.Tap(toggle);
                Assert.True(RunningApp.PumpUntil(() => right.AnswerCallsTapFeatureEnabled != before));
                Assert.Equal(!before, toggle.Checked);

                // The second tap brings the feature back to its saved value, so finally does not
                // restore it.
                Screen.Tap(toggle);
                Assert.True(RunningApp.PumpUntil(() => right.AnswerCallsTapFeatureEnabled == before));
            }
            finally
            {
                Screen.Tap(page.View, page.ViewModel.LeftNavigationBarAction);
                Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.Last() is Gandalf.Droid.MainActivity));
                Screen.Tap(Screen.Main.BottomMenu.HomeTab);
            }
        }
    }
}
