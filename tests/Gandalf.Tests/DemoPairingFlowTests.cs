using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using CyveZo.App.Model;
using CyveZo.App.Model.Managers.Scanning;
using Gandalf.EntryFlow;
using Gandalf.Managers;
using Gandalf.PairingFlow.Interfaces;
using Gandalf.PairingFlow.ViewModels;
using Gandalf.PairingFlow.ViewModels.Errors;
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
    /// Leaves demo mode with the terms accepted, as the More screen does, and, when the start shows
    /// the welcome screen (the first time in a run, or after the instruments were forgotten), taps
    /// "Let's get started" and pairs the demo instruments through the pairing flow, as the user does;
    /// disposing goes back to demo mode, as the other tests expect.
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
                Mvx.IoCProvider.Resolve<ITermsManager>().AcceptTerms();
                HearingModel.DemoMode = false;
                var welcome = Mvx.IoCProvider.Resolve<IEntryFlowManager>().IsEntryFlowPending;
                _ = Mvx.IoCProvider.Resolve<IStartupManager>().Start();
                if (welcome)
                {
                    TapLetsGetStarted();
                    if (HearingModel.LiveHearingSystem.Configuration == HearingSystemConfiguration.Undefined)
                    {
                        PairThroughWizard();
                    }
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

        /// <summary>Taps "Let's get started" on the welcome screen once it shows.</summary>
        public void TapLetsGetStarted()
        {
            Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.LastOrDefault() is Gandalf.Droid.Areas.Main.WelcomeScreenActivity));
            var welcome = ActivityThread.Activities.Last();
            Screen.Tap(welcome.FindViewById<Gandalf.Droid.Areas.Main.WelcomeSplash>(welcome.Resources.GetIdentifier("welcome_splash", "id", welcome.PackageName)).LetsGetStartedButton);
        }

        /// <summary>From the pairing wizard's first page: picks the type, restarts the instruments, pairs the hearing system the scan found and starts after the download.
        /// Declining the one found first shows the no-hearing-aids page, whose tips show and whose try-again button starts over.</summary>
        public void PairThroughWizard(bool declineFirst = false)
        {
            Shown<PairingFlowSelectHearingInstrumentTypeViewModel>();
            var types = Screen.Find<MvvmCross.DroidX.RecyclerView.MvxRecyclerView>(ActivityThread.Activities.Last().Window.DecorView);
            Assert.True(RunningApp.PumpUntil(() => types.ChildCount > 0)); // its rows are made once it is laid out
            Screen.Tap(types.GetChildAt(types.ChildCount - 1)); // the last type
            Tap(Shown<PairingFlowRestartHearingInstrumentsStep1ViewModel>().PrimaryAction);
            Tap(Shown<PairingFlowRestartHearingInstrumentsStep2ViewModel>().PrimaryAction);

            // The scan found one hearing system; the user pairs it and starts after the download.
            var scan = Shown<DialogViewModel>();
            if (declineFirst)
            {
                Screen.Tap(Screen.Dialog().View, scan.Buttons.First());
                var notFound = Shown<PairingFlowNoHearingAidsFoundViewModel>();
                var tips = Screen.Find<MvvmCross.DroidX.RecyclerView.MvxRecyclerView>(ActivityThread.Activities.Last().Window.DecorView);
                Assert.True(RunningApp.PumpUntil(() => tips.ChildCount == notFound.Steps.Count && tips.Height > 0), $"the tips list is {tips.Height} px high");
                for (var i = 0; i < tips.ChildCount; i++)
                    Screen.InWindow(tips.GetChildAt(i), 1, 1); // on the page
                Tap(notFound.PrimaryAction); // try again
                PairThroughWizard();
                return;
            }
            Screen.Tap(Screen.Dialog().View, scan.Buttons.Last());
            var pair = Mvx.IoCProvider.Resolve<IPairingFlowManager>().PairingFlowUserData.SelectedBleScanPair;
            var download = Shown<PairingFlowDownloadHearingInstrumentViewModel>();
            var page = ActivityThread.Activities.Last().Window.DecorView;
            var percent = Screen.All<Gandalf.Droid.Shared.ViewControls.LabelControl>(page).Single(l => l.DataContext == download.DownloadProgressText);
            Assert.True(RunningApp.PumpUntil(() => percent.Text.Length == 3 && !percent.IsLayoutRequested)); // "10%".."90%", laid out
            percent.Measure(Android.Views.View.MeasureSpec.MakeMeasureSpec(percent.Width, Android.Views.MeasureSpecMode.Exactly), 0); // at its own width
            Assert.Equal(percent.Height, percent.MeasuredHeight); // the grown percentage keeps one line in its box
            Assert.True(RunningApp.PumpUntil(() => download.PrimaryActionVisible));
            var start = Screen.All<Gandalf.Droid.Shared.ViewControls.ButtonControl>(page).Single(b => b.DataContext == download.PrimaryAction);
            foreach (var text in new[] { download.Title, download.Description }) // "well done", "all set"
            {
                var label = Screen.All<Gandalf.Droid.Shared.ViewControls.LabelControl>(page).Single(l => l.DataContext == text);
                Assert.True(Screen.InWindow(label).Y + label.Height <= Screen.InWindow(start).Y, $"{label.Text} lies under Start");
            }
            Tap(download.PrimaryAction);
            found = pair;
            Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.LastOrDefault() is Gandalf.Droid.MainActivity));
        }

        private static void Tap(Gandalf.ViewModels.Common.ButtonViewModel button) => Screen.Tap(ActivityThread.Activities.Last().Window.DecorView, button);

        public IHearingModel HearingModel { get; } = Mvx.IoCProvider.Resolve<IHearingModel>();

        /// <summary>The hearing system the pairing flow's scan found and the user paired last.</summary>
        public BleScanPair Found => found;

        /// <summary>The view model navigated to last, once its view is on the top screen (the user taps what is shown).</summary>
        public T Shown<T>() where T : class =>
            RunningApp.PumpUntil(() => shown.LastOrDefault() is T viewModel && OnTop(viewModel)) ? (T)shown.Last() : throw new Xunit.Sdk.XunitException($"no {typeof(T).Name} after {string.Join(", ", shown)}");

        private static bool OnTop(object viewModel) =>
            ActivityThread.Activities.LastOrDefault() is AndroidX.Fragment.App.FragmentActivity top
            && (ReferenceEquals(((IMvxView)top).ViewModel, viewModel)
                || top.SupportFragmentManager.Fragments.OfType<IMvxView>().Any(f => ReferenceEquals(f.ViewModel, viewModel)));

        public void Dispose()
        {
            HomeScreen.BackToMain(); // what a failed test left open
            navigation.DidNavigate -= record;
            HearingModel.DemoMode = true;
            Mvx.IoCProvider.Resolve<Gandalf.Accessory.Demo.IDemoAccessoryManager>().InitDemoDevices(); // the start outside demo mode removed them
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
            // The pairing flow ends on a new main screen, on top.
            Assert.IsType<Gandalf.Droid.MainActivity>(ActivityThread.Activities.Last());
        }
    }
}
