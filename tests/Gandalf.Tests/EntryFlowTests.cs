using System.Linq;
using Android.App;
using CyveZo.App.Model;
using Gandalf.Droid.Areas.Main;
using Gandalf.EntryFlow;
using Gandalf.Managers;
using Gandalf.Managers.StartupManager.Rules;
using Gandalf.Terms;
using MvvmCross;
using Persistence;
using Xunit;

namespace Gandalf.Tests
{
    [Collection(nameof(RunningApp))]
    public class EntryFlowTests
    {
        private const string AcceptedVersionKey = "settings.terms.of.use.accepted.version";

        [Fact]
        public void AcceptedTermsAreKeptAndDecliningWithdrawsThem()
        {
            var terms = Mvx.IoCProvider.Resolve<ITermsManager>();
            var persistence = Mvx.IoCProvider.Resolve<IPersistenceManager>();
            try
            {
                terms.AcceptTerms();

                Assert.True(terms.IsTermsAccepted());
                Assert.False(terms.MustShowUpdates());
                Assert.False(string.IsNullOrEmpty(persistence.GetUserSettingAsString(AcceptedVersionKey)));
                // A later start reads the acceptance back from the persistence.
                Assert.True(new TermsManager(persistence).IsTermsAccepted());
            }
            finally
            {
                terms.DeclineTerms();
            }

            Assert.False(terms.IsTermsAccepted());
            Assert.False(new TermsManager(persistence).IsTermsAccepted());
        }

        [Fact]
        public void TermsAcceptedInAnOlderVersionAskForTheUpdates()
        {
            var terms = Mvx.IoCProvider.Resolve<ITermsManager>();
            var persistence = Mvx.IoCProvider.Resolve<IPersistenceManager>();
            try
            {
                persistence.SetUserSetting(AcceptedVersionKey, "0.0-older");

                Assert.False(terms.IsTermsAccepted());
                Assert.True(terms.MustShowUpdates());
            }
            finally
            {
                terms.DeclineTerms();
            }

            Assert.False(terms.MustShowUpdates());
        }

        [Fact]
        public void LetsGetStartedEntersTheEntryFlowAndOpensTheTerms()
        {
            var welcome = Assert.IsType<WelcomeScreenActivity>(ActivityThread.CurrentActivity);
            var entryFlow = Mvx.IoCProvider.Resolve<IEntryFlowManager>();
            var startup = Mvx.IoCProvider.Resolve<IStartupManager>();
            var model = Mvx.IoCProvider.Resolve<IHearingModel>();
            var demoMode = model.DemoMode;
            try
            {
                welcome.FindViewById<WelcomeSplash>(Gandalf.Droid.Resource.Id.welcome_splash).LetsGetStartedButton.PerformClick();

                Assert.True(entryFlow.IsInEntryFlow);
                // The startup run goes on past the welcome to the terms rule, which opens the terms and waits on them.
                Assert.True(RunningApp.PumpUntil(() => startup.GetRule<TermsRule>().IsExecuting));
            }
            finally
            {
                // Back to the welcome screen the app started on, for the other tests of the collection.
                startup.Stop();
                Mvx.IoCProvider.Resolve<ITermsManager>().DeclineTerms();
                entryFlow.ExitEntryFlow();
                model.DemoMode = demoMode;
                foreach (var activity in ActivityThread.Activities.SkipWhile(a => a != welcome).Skip(1))
                {
                    activity.Finish();
                }
                _ = startup.Start();
                RunningApp.PumpUntil(() => ActivityThread.CurrentActivity is WelcomeScreenActivity { IsFinishing: false } && startup.IsRunning);
            }
        }
    }
}
