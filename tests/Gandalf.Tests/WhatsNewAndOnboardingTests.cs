/*
 * Covers the two start-time offers, What's new and the quick tour. Persistence is set up so that a
 * start finds each one due; the test then answers the offer dialog, pages to the end, and checks
 * the stored flags that keep the offer from coming back. The What's-new flag is one row per
 * version, so the current version's row is deleted, an older one set, and the repository's saved
 * versions replaced to match. Dialogs are found by their title text across all live activities,
 * and PageThrough checks each page while moving on by button or swipe. The finally block closes
 * open pages and writes the flags a finished flow leaves.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Gandalf.Classes;
using Gandalf.Droid.Areas.Personal.Learning;
using Gandalf.Droid.Areas.WhatsNew;
using Gandalf.Droid.Shared.Dialogs;
using Gandalf.Droid.Shared.GNBindableLayouts.ViewPager;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.Managers;
using MvvmCross;
using Persistence;
using Xunit;

namespace Gandalf.Tests
{
    [Collection(nameof(RunningApp))]
    public class WhatsNewAndOnboardingTests
    {
        /// <summary>
        /// A row name is this key, a dot and a version, as in the older row built below ending in
        /// ".0.9".
        /// </summary>
        private const string ShownVersionKey = BaseWhatsNewRepository.WhatsNewAlertHasBeenShownForVersionRow;

        /// <summary>
        /// A start after an update (the What's new of an older version seen) offers What's new, and a
        /// start with the quick-tour prompt not yet answered offers the tour; each shows its pages up
        /// to "got it", and a later start shows neither again.
        /// </summary>
        [Fact]
        public void AfterAnUpdateWhatsNewAndTheQuickTourShowTheirPagesOnce()
        {
            Android.OS.Looper.PrepareMainLooper();
            var persistence = Mvx.IoCProvider.Resolve<IPersistenceManager>();
            var startup = Mvx.IoCProvider.Resolve<IStartupManager>();
            var current = $"{ShownVersionKey}.{Mvx.IoCProvider.Resolve<IAppInfo>().AppVersion}";
            var older = $"{ShownVersionKey}.0.9";
            // With the current row gone and an older row set, this start looks like the first one
            // after an update.
            persistence.DeleteUserSetting(current);
            persistence.SetUserSetting(older, true);
            // As the What's new repository reads them at a start.
            Mvx.IoCProvider.Resolve<IWhatsNewRepository>().Get().SavedVersions = new List<string> { older };
            try
            {
                // The task is discarded; the test follows the start through its dialogs and then
                // polls IsRunning.
                _ = startup.Start();
                Answer("WhatsNewDialogHeader", "NudgingIntro1YesButton");
                PageThrough<WhatsNewActivity>(new[] { "WhatsNewHeader1", "WhatsNewHeader2" }, swipe: false);
                Assert.True(RunningApp.PumpUntil(() => !startup.IsRunning));
                Assert.True(persistence.GetUserSettingAsBool(current));
                // Both the stored row and the use case must now report What's new as done.
                Assert.False(Mvx.IoCProvider.Resolve<IGetWhatsNewUseCase>().Execute().ShowWhatsNew);

                // Marks the tour prompt as unanswered so the next start offers it.
                persistence.SetUserSetting("settings.oboarding.prompt.shown", false);
                _ = startup.Start();
                Answer("WelcomeTitle", "NudgingIntro1YesButton");
                // The tour's five pages are swiped; the last is still closed with its confirm
                // button.
                PageThrough<OnBoardingActivity>(new[] { "MoreHelpSubmenuChangingProgramsLabel", "ProgOverviewHeaderTitle", "HelpQuickButtonsQBTitle", "HomeButtonLabelFineTune", "HelpChapterTitleVolumeControls" }, swipe: true);
                Assert.True(RunningApp.PumpUntil(() => !startup.IsRunning));
                // Going through the tour leaves this flag false.
                Assert.False(persistence.GetUserSettingAsBool("settings.oboarding.isallowed"));

                _ = startup.Start();
                Assert.True(RunningApp.PumpUntil(() => !startup.IsRunning));
                Assert.IsType<Gandalf.Droid.MainActivity>(ActivityThread.Activities.Last(a => !a.IsFinishing && !a.IsDestroyed));
                // The welcome dialog is looked up only when no What's-new dialog is found; null
                // means neither is on screen.
                Assert.Null(ShownDialog("WhatsNewDialogHeader") ?? ShownDialog("WelcomeTitle"));
            }
            finally
            {
                // Pages left open are closed with their close button.
                foreach (var pages in ActivityThread.Activities.OfType<WhatsNewActivity>().Where(a => !a.IsFinishing))
                    pages.ViewModel.CloseViewCommand.Execute(null);
                foreach (var pages in ActivityThread.Activities.OfType<OnBoardingActivity>().Where(a => !a.IsFinishing))
                    pages.ViewModel.CloseViewCommand.Execute(null);
                // Not asserted, so the flags below are written even if this wait times out.
                RunningApp.PumpUntil(() => !startup.IsRunning && ActivityThread.Activities.Last() is Gandalf.Droid.MainActivity);
                persistence.DeleteUserSetting(older);
                // The current version is left as seen and the prompt as answered, so later starts
                // in other tests offer neither.
                persistence.SetUserSetting(current, true);
                persistence.SetUserSetting("settings.oboarding.prompt.shown", true);
            }
        }

        private static void Answer(string title, string button)
        {
            Assert.True(RunningApp.PumpUntil(() => ShownDialog(title) != null), title);
            // ShownDialog is called again to tap in whatever matching dialog is on screen at that
            // moment.
            Screen.Tap(Views.Find<ButtonControl>(ShownDialog(title).View).Single(b => Views.Texts(b).Contains(button)));
        }

        /// <summary>
        /// Searches every live FragmentActivity, not just the last, and returns the last added
        /// dialog whose view holds the title text, or null.
        /// </summary>
        private static GNDialogFragment ShownDialog(string title) =>
            ActivityThread.Activities.OfType<AndroidX.Fragment.App.FragmentActivity>().Where(a => !a.IsDestroyed)
                .SelectMany(a => a.SupportFragmentManager.Fragments.OfType<GNDialogFragment>())
                .LastOrDefault(d => d.IsAdded && !d.IsRemoving && d.View != null && Views.Texts(d.View).Contains(title));

        /// <summary>Goes to each page with "next" or a swipe to the left, then closes with "got it"; each page shows its title, and
        /// its text above its picture.</summary>
        private static void PageThrough<TActivity>(string[] titles, bool swipe) where TActivity : Activity
        {
            Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.Last() is TActivity), typeof(TActivity).Name);
            var activity = ActivityThread.Activities.Last();
            var shown = new List<string>();
            foreach (var title in titles)
            {
                // A title can be collected on more than one pass, so the final comparison drops
                // duplicates first.
                shown.AddRange(Views.Find<LearningCardView>(activity.Window.DecorView).Select(page => page.FindViewById<LabelControl>(Gandalf.Droid.Resource.Id.title).Text));
                Assert.All(Views.Find<LearningCardView>(activity.Window.DecorView), page =>
                    Assert.True(Views.Above(page.FindViewById(Gandalf.Droid.Resource.Id.textBox), page.FindViewById(Gandalf.Droid.Resource.Id.imageVideoBox))));
                // The last page closes with the confirm label; the others move on with next.
                var next = title == titles.Last() ? "NudgingTipConfirmButton" : "HelpButtonNextLabel";
                var pager = Views.Find<BindableViewPager>(activity.Window.DecorView).Single();
                // Swipes left at mid-height from 90% of the pager's width by 80% of it; for a
                // 1000-pixel pager that starts at x 900 and moves by -800.
                if (swipe && title != titles.Last())
                    HomeScreen.Swipe(activity.Window.DecorView, pager.Width * 0.9f, pager.Top + pager.Height / 2f, -pager.Width * 0.8f);
                else
                    Screen.Tap(Views.Find<ButtonControl>(activity.Window.DecorView).Single(b => Views.Texts(b).Contains(next)));
            }
            // After sorting both sides, every expected title must have been seen and no other.
            Assert.Equal(titles.OrderBy(t => t), shown.Distinct().OrderBy(t => t));
            // "Got it" must finish the pages activity.
            Assert.True(RunningApp.PumpUntil(() => activity.IsFinishing || activity.IsDestroyed));
        }
    }
}
