using System.Linq;
using System.Threading.Tasks;
using Android.App;
using CyveZo.App.Cloud;
using CyveZo.App.Model;
using Gandalf.Classes;
using Gandalf.Droid.Areas.Personal.ROS;
using Gandalf.EntryFlow;
using Gandalf.Managers;
using Gandalf.PairingFlow.ViewModels;
using Gandalf.ROS.RSR;
using Gandalf.Terms;
using Gandalf.ViewModels;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Pages;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using Xunit;

namespace Gandalf.Tests
{
    [Collection(nameof(RunningApp))]
    public class RsrTests
    {
        /// <summary>
        /// Outside demo mode, with the instruments paired, the user goes through the request pages
        /// and sends the request from the summary page; the cloud then holds it, with its title.
        /// </summary>
        [Fact]
        public async Task AServiceRequestSentThroughTheRsrFlowIsHeldByTheCloud()
        {
            var navigation = Mvx.IoCProvider.Resolve<IMvxNavigationService>();
            var hearingModel = Mvx.IoCProvider.Resolve<IHearingModel>();
            var terms = Mvx.IoCProvider.Resolve<ITermsManager>();
            var entryFlow = Mvx.IoCProvider.Resolve<IEntryFlowManager>();
            var wasPaired = entryFlow.IsEntryFlowCompleted;
            IMvxViewModel shown = null;
            AfterNavigateEventHandler record = (sender, e) => shown = e.ViewModel;
            T Shown<T>() where T : class => RunningApp.PumpUntil(() => shown is T) ? (T)shown : throw new Xunit.Sdk.XunitException($"no {typeof(T).Name} but {shown}");

            Android.OS.Looper.PrepareMainLooper();
            navigation.DidNavigate += record;
            try
            {
                // Demo mode is left with the terms accepted; unless they were paired before, the
                // demo instruments are paired as DemoPairingFlowTests does.
                var activity = (AndroidX.Fragment.App.FragmentActivity)ActivityThread.Activities.Last();
                activity.SupportFragmentManager.Fragments.OfType<IMvxView>().Select(f => f.ViewModel).OfType<DialogViewModel>().LastOrDefault()?.Buttons[0].Click.Execute(null);
                terms.AcceptTerms();
                hearingModel.DemoMode = false;
                _ = Mvx.IoCProvider.Resolve<IStartupManager>().Start();
                if (!wasPaired)
                {
                    Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.LastOrDefault() is Gandalf.Droid.Areas.Main.WelcomeScreenActivity));
                    var welcome = ActivityThread.Activities.Last();
                    welcome.FindViewById<Gandalf.Droid.Areas.Main.WelcomeSplash>(welcome.Resources.GetIdentifier("welcome_splash", "id", welcome.PackageName)).LetsGetStartedButton.PerformClick();
                    Shown<PairingFlowSelectHearingInstrumentTypeViewModel>().Items.Last().Command.Execute(null);
                    Shown<PairingFlowRestartHearingInstrumentsStep1ViewModel>().PrimaryAction.Click.Execute(null);
                    Shown<PairingFlowRestartHearingInstrumentsStep2ViewModel>().PrimaryAction.Click.Execute(null);
                    Shown<DialogViewModel>().Buttons.Last().Click.Execute(null);
                    var download = Shown<PairingFlowDownloadHearingInstrumentViewModel>();
                    Assert.True(RunningApp.PumpUntil(() => download.PrimaryActionVisible));
                    download.PrimaryAction.Click.Execute(null);
                }
                Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.LastOrDefault() is Gandalf.Droid.MainActivity));

                // Each request page is answered until its way on (start, next) opens, then taken.
                _ = navigation.Navigate<LaunchViewModel>();
                Assert.True(RunningApp.PumpUntil(() => Page() is LaunchViewModel launch && launch.Footer.ButtonList.Count > 1));
                while (Page() is PageViewModelBase page && !(page is SummaryPageViewModel))
                {
                    var next = page.Footer.ButtonList.First(b => b.ButtonType == ToolbarButtonType.Navigation
                        || b.Label?.Text?.UITestID == "RemoteOptimizationRFXInstallationButtonStart");
                    foreach (var choice in page.PageElements.OfType<SelectableItemPageElementBase>().ToList())
                    {
                        if (next.Click.CanExecute(page))
                            break;
                        choice.IsSelected = true;
                        var picks = choice.GetType().GetProperty("ChoiceElements")?.GetValue(choice) as System.Collections.IEnumerable;
                        foreach (var first in picks?.OfType<SelectableItemPageElementBase>().Take(1) ?? Enumerable.Empty<SelectableItemPageElementBase>())
                            first.IsSelected = true;
                    }
                    next.Click.Execute(page);
                    Assert.True(RunningApp.PumpUntil(() => Page() != page), $"stuck on {page}");
                }

                // On the summary the user types a title and sends the request to the dispenser.
                var summary = Assert.IsType<SummaryPageViewModel>(Page());
                summary.PageElements.OfType<TextEntryPageElementViewModel>().Single().TextViewModel.Text = new StringsIds(null, "Wind outdoors");
                summary.Footer.ButtonList.Single(b => b.Label?.Text?.UITestID == "ROSNewRSRButtonSendToDispenser").Click.Execute(summary);
                Assert.True(RunningApp.PumpUntil(() => Page() is ResultsPageViewModel));

                var held = (await Mvx.IoCProvider.Resolve<ICloudManager>().RSR.GetRSRStatusListAsync()).Single(r => r.Description == "Wind outdoors");
                Assert.Contains(held.HiId, hearingModel.LiveHearingSystem.Instruments.Select(hi => hi.HIIDAsString));

                var results = (ResultsPageViewModel)Page();
                results.Footer.ButtonList.Single().Click.Execute(results);
                Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.Last() is Gandalf.Droid.MainActivity));
            }
            finally
            {
                navigation.DidNavigate -= record;
                hearingModel.DemoMode = true;
                terms.DeclineTerms();
                if (!wasPaired)
                {
                    // The instruments paired here are forgotten, as the More screen's "pair new" does.
                    Mvx.IoCProvider.Resolve<IConnectionManager>().ForgetSystem(true);
                    entryFlow.IsEntryFlowCompleted = false;
                }
            }
        }

        private static object Page() =>
            (ActivityThread.Activities.LastOrDefault() as RSRActivity)?.SupportFragmentManager.Fragments.OfType<MvxFragment>().LastOrDefault()?.ViewModel;
    }
}
