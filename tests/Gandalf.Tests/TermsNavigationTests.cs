using System.Linq;
using Android.App;
using Gandalf.Droid.Areas.Terms;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.Managers;
using Gandalf.Managers.StartupManager.Rules;
using Gandalf.Terms;
using Gandalf.ViewModels.Terms;
using MvvmCross;
using Xunit;

namespace Gandalf.Tests
{
    [Collection(nameof(RunningApp))]
    public class TermsNavigationTests
    {
        /// <summary>
        /// The entry flow's terms rule (run after "Let's get started" outside demo mode) navigates
        /// to the terms: their fragment comes in its host activity, showing their text; declining there closes both and
        /// ends the rule, back on the screen the app was on. With the terms of an earlier version accepted, the updated
        /// terms show their text; Accept leads to the terms, accepted there by their checkbox.
        /// </summary>
        [Fact]
        public void TheTermsRuleShowsTheTermsInTheirRootActivityAndDecliningClosesThem()
        {
            Android.OS.Looper.PrepareMainLooper();
            var execution = Mvx.IoCProvider.Resolve<IStartupManager>().GetRule<TermsRule>().ExecuteAsync();

            Assert.True(RunningApp.PumpUntil(() => ShownTerms() != null));
            TextShown<TermsFragment>();
            Screen.Tap(Top(), ShownTerms().LeftNavigationBarAction);

            Assert.True(RunningApp.PumpUntil(() => execution.IsCompleted && ActivityThread.Activities.Last() is Gandalf.Droid.MainActivity));
            Assert.True(execution.Result);

            Mvx.IoCProvider.Resolve<Persistence.IPersistenceManager>().SetUserSetting("settings.terms.of.use.accepted.version", "0");
            execution = Mvx.IoCProvider.Resolve<IStartupManager>().GetRule<TermsMustBeUpdatedRule>().ExecuteAsync();
            var updates = TextShown<TermsUpdatesFragment>();
            Screen.Tap(Top(), updates.ViewModel.PrimaryAction);
            Assert.True(RunningApp.PumpUntil(() => ShownTerms() != null));
            TextShown<TermsFragment>();
            Screen.Tap(Top(), ShownTerms().PrimaryAction); // shows the checkbox
            Screen.Tap(Screen.Find<GNCheckbox>(Top()));
            Screen.Tap(Top(), ShownTerms().PrimaryAction);
            Assert.True(RunningApp.PumpUntil(() => execution.IsCompleted && ActivityThread.Activities.Last() is Gandalf.Droid.MainActivity));
            Assert.True(Mvx.IoCProvider.Resolve<ITermsManager>().IsTermsAccepted());
        }

        private static TermsViewModel ShownTerms() =>
            (ActivityThread.Activities.LastOrDefault() as TermsRootView)?.SupportFragmentManager.Fragments.OfType<TermsFragment>().FirstOrDefault()?.ViewModel;

        /// <summary>The terms' page of the given kind, once shown with its text of a height.</summary>
        private static T TextShown<T>() where T : AndroidX.Fragment.App.Fragment
        {
            T page = null;
            Assert.True(RunningApp.PumpUntil(() => (page = (ActivityThread.Activities.LastOrDefault() as TermsRootView)?.SupportFragmentManager.Fragments.OfType<T>().FirstOrDefault()) != null
                && Screen.Find<GNWebView>(page.View)?.Height > 0), $"{typeof(T).Name} shows no text");
            return page;
        }

        private static Android.Views.View Top() => ActivityThread.Activities.Last().Window.DecorView;
    }
}
