using System.Linq;
using Android.App;
using Gandalf.Droid.Areas.Terms;
using Gandalf.Managers;
using Gandalf.Managers.StartupManager.Rules;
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
        /// to the terms: their fragment comes in its host activity; declining there closes both and
        /// ends the rule, back on the screen the app was on.
        /// </summary>
        [Fact]
        public void TheTermsRuleShowsTheTermsInTheirRootActivityAndDecliningClosesThem()
        {
            Android.OS.Looper.PrepareMainLooper();
            var execution = Mvx.IoCProvider.Resolve<IStartupManager>().GetRule<TermsRule>().ExecuteAsync();

            Assert.True(RunningApp.PumpUntil(() => ShownTerms() != null));
            Screen.Tap(ActivityThread.Activities.Last().Window.DecorView, ShownTerms().LeftNavigationBarAction);

            Assert.True(RunningApp.PumpUntil(() => execution.IsCompleted && ActivityThread.Activities.Last() is Gandalf.Droid.MainActivity));
            Assert.True(execution.Result);
        }

        private static TermsViewModel ShownTerms() =>
            (ActivityThread.Activities.LastOrDefault() as TermsRootView)?.SupportFragmentManager.Fragments.OfType<TermsFragment>().FirstOrDefault()?.ViewModel;
    }
}
