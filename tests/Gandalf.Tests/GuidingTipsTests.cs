/*
 * Drives the guiding-tips flow end to end with instruments paired outside demo mode. It ages the
 * stored start stamp so that the next return to home opens the intro, picks a level there, then
 * ages the stamp again so that home shows the first tip. Each step waits with RunningApp.PumpUntil
 * because activities and dialogs appear only after later main-loop turns. Every setting under the
 * nudging prefix is snapshotted first and written back in the finally block, so the other tests in
 * the collection start from the same settings.
 */
using System;
using System.Globalization;
using System.Linq;
using Android.App;
using Gandalf.Droid.Areas.Personal.Nudging;
using Gandalf.Droid.Areas.Personal.ROS.CellViews;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.Managers;
using Gandalf.Nudging;
using MvvmCross;
using Persistence;
using Xunit;

namespace Gandalf.Tests
{
    /// <summary>
    /// The shared RunningApp collection stops xUnit from running this test in parallel with the
    /// other tests that drive the same app.
    /// </summary>
    [Collection(nameof(RunningApp))]
    public class GuidingTipsTests
    {
        /// <summary>
        /// Outside demo mode the start stamps the guiding tips' start; when the user comes back to the
        /// home tab more than two days later, the intro asks for a level, which turns the tips on; days later the
        /// first tip shows there and the user confirms it by its button.
        /// </summary>
        [Fact]
        public void TwoDaysAfterTheFirstStartTheIntroLetsTheUserChooseTheTipsLevel()
        {
            Android.OS.Looper.PrepareMainLooper();
            var persistence = Mvx.IoCProvider.Resolve<IPersistenceManager>();
            // Snapshot of the nudging settings taken before anything changes; the finally block
            // restores these values after deleting whatever the test wrote.
            var before = persistence.GetUserSettingsForStringWildCard("settings.nudging.");
            try
            {
                using var paired = new PairedDemoInstruments();
                // Settings are read only after startup has ended. The first start leaves the level
                // at none and writes the stamp that the next lines move.
                Assert.True(RunningApp.PumpUntil(() => !Mvx.IoCProvider.Resolve<IStartupManager>().IsRunning));
                Assert.Equal((int)NudgingLevel.NoNudgingLevel, persistence.GetUserSettingAsInt("settings.nudging.level"));
                var stamp = persistence.GetUserSettingAsString("settings.nudging.time.stamp");
                // Moves the stamp three days back, past the two-day threshold. It parses and
                // writes with the invariant culture so the round trip doesn't depend on the device
                // locale; a stamp on day 10 becomes day 7.
                persistence.SetUserSetting("settings.nudging.time.stamp", DateTime.Parse(stamp, CultureInfo.InvariantCulture).AddDays(-3).ToString(CultureInfo.InvariantCulture));

                var main = (Gandalf.Droid.MainActivity)ActivityThread.Activities.Last();
                // Leaving home and returning to it is what brings up the intro once the stamp is
                // old enough.
                Screen.Tap(main.BottomMenu.PersonalTab);
                Screen.Tap(main.BottomMenu.HomeTab);
                Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.Last() is NudgingIntroActivity));
                var intro = ActivityThread.Activities.Last();
                Screen.Tap(Button(intro, "ROSNewRSRButtonNext"));
                Assert.True(RunningApp.PumpUntil(() => Views.Find<ChoiceView>(intro.Window.DecorView).Any()));
                // Picks the choice whose texts contain the second option's key; the level asserts
                // below show that this option stores the learn-more level.
                Screen.Tap(Views.Find<ChoiceView>(intro.Window.DecorView).Single(c => Views.Texts(c).Contains("NudgingIntro2Option2")));
                Screen.Tap(Button(intro, "NudgingIntroGoButton"), 0.2f); // on its text: the footer pins its close X at the same edge

                // Go closes the intro activity itself, which leaves the main activity on top.
                Assert.True(RunningApp.PumpUntil(() => intro.IsDestroyed));
                Assert.IsType<Gandalf.Droid.MainActivity>(ActivityThread.Activities.Last());
                Assert.Equal((int)NudgingLevel.LearnMoreLevel, persistence.GetUserSettingAsInt("settings.nudging.level"));
                Assert.True(Mvx.IoCProvider.Resolve<INudgingManager>().NudgingEnabled);

                // This time the stamp is counted back from UtcNow rather than from the old stamp.
                // Four days back lets home show the first tip now that the intro has turned the
                // tips on.
                persistence.SetUserSetting("settings.nudging.time.stamp", DateTime.UtcNow.AddDays(-4).ToString(CultureInfo.InvariantCulture));
                Screen.Tap(main.BottomMenu.PersonalTab);
                Screen.Tap(main.BottomMenu.HomeTab);
                var tip = Screen.Shown<NudgingMotivationDialogFragment>();
                Screen.Tap(Views.Find<ButtonControl>(tip.View).Single(b => Views.Texts(b).Contains("NudgingTipConfirmButton")));
                Assert.True(RunningApp.PumpUntil(() => !tip.IsAdded));
                Assert.True(Mvx.IoCProvider.Resolve<INudgingManager>().NudgeMotivationallInfo.First().Shown);
            }
            finally
            {
                // Deletes every nudging setting first, so keys that did not exist before the test
                // don't survive, and then writes back the snapshot.
                foreach (var setting in persistence.GetUserSettingsForStringWildCard("settings.nudging."))
                    persistence.DeleteUserSetting(setting.Key);
                foreach (var setting in before)
                    persistence.SetUserSetting(setting.Key, setting.Value);
            }
        }

        /// <summary>
        /// Finds the one button in the activity's window whose texts contain the label; Single
        /// throws if no button or several buttons match.
        /// </summary>
        private static ButtonControl Button(Activity activity, string label) =>
            Views.Find<ButtonControl>(activity.Window.DecorView).Single(b => Views.Texts(b).Contains(label));
    }
}
