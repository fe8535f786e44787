using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using CyveZo.App.Model;
using CyveZo.App.Model.Managers.Scanning;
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
    /// <summary>
    /// Leaves demo mode with the terms accepted, as the More screen does, and pairs the demo instruments
    /// through the welcome screen's pairing flow, as the user does (the first time in a run; they stay
    /// paired); disposing goes back to demo mode, as the other tests expect.
    /// </summary>
    internal sealed class PairedDemoInstruments : IDisposable
    {
        private readonly List<IMvxViewModel> shown = new List<IMvxViewModel>();
        private readonly IMvxNavigationService navigation = Mvx.IoCProvider.Resolve<IMvxNavigationService>();
        private readonly AfterNavigateEventHandler record;
        private static BleScanPair found;

        public PairedDemoInstruments()
        {
            // The test drives the app from its main thread, as Android's own main thread would.
            Android.OS.Looper.PrepareMainLooper();
            record = (sender, e) => shown.Add(e.ViewModel);
            navigation.DidNavigate += record;
            try
            {
                // Demo mode is left and, the first time, "Let's get started" tapped and the demo
                // instruments paired.
                Mvx.IoCProvider.Resolve<ITermsManager>().AcceptTerms();
                HearingModel.DemoMode = false;
                _ = Mvx.IoCProvider.Resolve<IStartupManager>().Start();
                if (found == null)
                {
                    Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.LastOrDefault() is Gandalf.Droid.Areas.Main.WelcomeScreenActivity));
                    var welcome = ActivityThread.Activities.Last();
                    welcome.FindViewById<Gandalf.Droid.Areas.Main.WelcomeSplash>(welcome.Resources.GetIdentifier("welcome_splash", "id", welcome.PackageName)).LetsGetStartedButton.PerformClick();

                    Shown<PairingFlowSelectHearingInstrumentTypeViewModel>().Items.Last().Command.Execute(null);
                    Shown<PairingFlowRestartHearingInstrumentsStep1ViewModel>().PrimaryAction.Click.Execute(null);
                    Shown<PairingFlowRestartHearingInstrumentsStep2ViewModel>().PrimaryAction.Click.Execute(null);

                    // The scan found one hearing system; the user pairs it and starts after the download.
                    Shown<DialogViewModel>().Buttons.Last().Click.Execute(null);
                    var pair = Mvx.IoCProvider.Resolve<IPairingFlowManager>().PairingFlowUserData.SelectedBleScanPair;
                    var download = Shown<PairingFlowDownloadHearingInstrumentViewModel>();
                    Assert.True(RunningApp.PumpUntil(() => download.PrimaryActionVisible));
                    download.PrimaryAction.Click.Execute(null);
                    found = pair;
                }
                Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.LastOrDefault() is Gandalf.Droid.MainActivity));
                RunningApp.AnswerStartNotices();
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public IHearingModel HearingModel { get; } = Mvx.IoCProvider.Resolve<IHearingModel>();

        /// <summary>The hearing system the pairing flow's scan found and the user paired (once a run).</summary>
        public BleScanPair Found => found;

        private T Shown<T>() where T : class =>
            RunningApp.PumpUntil(() => shown.LastOrDefault() is T) ? (T)shown.Last() : throw new Xunit.Sdk.XunitException($"no {typeof(T).Name} after {string.Join(", ", shown)}");

        public void Dispose()
        {
            navigation.DidNavigate -= record;
            HearingModel.DemoMode = true;
            Mvx.IoCProvider.Resolve<ITermsManager>().DeclineTerms();
        }
    }

    [Collection(nameof(RunningApp))]
    public class DemoPairingFlowTests
    {
        [Fact]
        public void WithoutADeviceThePairingFlowFindsTheDemoInstrumentsAndConnectsThem()
        {
            using var paired = new PairedDemoInstruments();

            Assert.Equal(("Demo Left", "Demo Right"), (paired.Found.LeftHearingInstrument.Name, paired.Found.RightHearingInstrument.Name));
            Assert.Equal(HearingSystemConfiguration.Binaural, paired.HearingModel.LiveHearingSystem.Configuration);
            Assert.True(paired.HearingModel.LiveHearingSystem.HearingSystemFullyConnected());
            Assert.Equal(paired.Found.RightHearingInstrument.Uuid, paired.HearingModel.LiveHearingSystem.Right.UUID);
        }
    }
}
