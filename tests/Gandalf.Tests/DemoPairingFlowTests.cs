using System.Collections.Generic;
using System.Linq;
using Android.App;
using CyveZo.App.Model;
using Gandalf.Managers;
using Gandalf.PairingFlow.Interfaces;
using Gandalf.PairingFlow.ViewModels;
using Gandalf.Terms;
using Gandalf.ViewModels;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using Xunit;

namespace Gandalf.Tests
{
    [Collection(nameof(RunningApp))]
    public class DemoPairingFlowTests
    {
        [Fact]
        public void WithoutADeviceThePairingFlowFindsTheDemoInstrumentsAndConnectsThem()
        {
            var shown = new List<IMvxViewModel>();
            AfterNavigateEventHandler record = (sender, e) => shown.Add(e.ViewModel);
            var navigation = Mvx.IoCProvider.Resolve<IMvxNavigationService>();
            var hearingModel = Mvx.IoCProvider.Resolve<IHearingModel>();
            var terms = Mvx.IoCProvider.Resolve<ITermsManager>();
            T Shown<T>() where T : class =>
                RunningApp.PumpUntil(() => shown.LastOrDefault() is T) ? (T)shown.Last() : throw new Xunit.Sdk.XunitException($"no {typeof(T).Name} after {string.Join(", ", shown)}");

            // The test drives the app from its main thread, as Android's own main thread would.
            Android.OS.Looper.PrepareMainLooper();
            navigation.DidNavigate += record;
            try
            {
                // The demo mode notice of the start is answered; with the terms accepted, demo mode is
                // left as the More screen does, and the welcome screen's "Let's get started" is tapped.
                var activity = (AndroidX.Fragment.App.FragmentActivity)ActivityThread.Activities.Last();
                activity.SupportFragmentManager.Fragments.OfType<IMvxView>().Select(f => f.ViewModel).OfType<DialogViewModel>().LastOrDefault()?.Buttons[0].Click.Execute(null);
                terms.AcceptTerms();
                hearingModel.DemoMode = false;
                _ = Mvx.IoCProvider.Resolve<IStartupManager>().Start();
                Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.LastOrDefault() is Gandalf.Droid.Areas.Main.WelcomeScreenActivity));
                var welcome = ActivityThread.Activities.Last();
                welcome.FindViewById<Gandalf.Droid.Areas.Main.WelcomeSplash>(welcome.Resources.GetIdentifier("welcome_splash", "id", welcome.PackageName)).LetsGetStartedButton.PerformClick();

                Shown<PairingFlowSelectHearingInstrumentTypeViewModel>().Items.Last().Command.Execute(null);
                Shown<PairingFlowRestartHearingInstrumentsStep1ViewModel>().PrimaryAction.Click.Execute(null);
                Shown<PairingFlowRestartHearingInstrumentsStep2ViewModel>().PrimaryAction.Click.Execute(null);

                // The scan found one hearing system, the two demo instruments; the user pairs it.
                Shown<DialogViewModel>().Buttons.Last().Click.Execute(null);
                var found = Mvx.IoCProvider.Resolve<IPairingFlowManager>().PairingFlowUserData.SelectedBleScanPair;
                Assert.Equal(("Demo Left", "Demo Right"), (found.LeftHearingInstrument.Name, found.RightHearingInstrument.Name));

                var download = Shown<PairingFlowDownloadHearingInstrumentViewModel>();
                Assert.True(RunningApp.PumpUntil(() => download.PrimaryActionVisible));
                download.PrimaryAction.Click.Execute(null);

                Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.LastOrDefault() is Gandalf.Droid.MainActivity));
                Assert.Equal(HearingSystemConfiguration.Binaural, hearingModel.LiveHearingSystem.Configuration);
                Assert.True(hearingModel.LiveHearingSystem.HearingSystemFullyConnected());
                Assert.Equal(found.RightHearingInstrument.Uuid, hearingModel.LiveHearingSystem.Right.UUID);
            }
            finally
            {
                navigation.DidNavigate -= record;
                hearingModel.DemoMode = true;
                terms.DeclineTerms();
            }
        }
    }
}
