using System.Linq;
using Android.App;
using CyveZo.App.Cloud;
using Gandalf.Classes;
using Gandalf.Droid.Areas.Personal.ROS;
using Gandalf.ROS.RSR;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Pages;
using MvvmCross;
using MvvmCross.Platforms.Android.Views.Fragments;
using Xunit;

namespace Gandalf.Tests
{
    [Collection(nameof(RunningApp))]
    public class RsrTests
    {
        /// <summary>
        /// Outside demo mode, with the instruments paired, the user goes through the request pages,
        /// each in RSRActivity, and sends the request from the summary page: the cloud then holds it,
        /// with its title; closing the results page ends the flow, back on the main screen.
        /// </summary>
        [Fact]
        public void AServiceRequestSentThroughTheRsrFlowIsHeldByTheCloud()
        {
            using var paired = new PairedDemoInstruments();
            ConsentTests.GiveConsent();

            // Each request page is answered until its way on (start, next) opens, then taken.
            Screen.TapPersonalMenuItem("MyCyvezoAssistMenuTitleRequestNewFitting");
            Assert.True(RunningApp.PumpUntil(() => Page() is LaunchViewModel launch && launch.Footer.ButtonList.Count > 1));
            while (Page() is PageViewModelBase page && !(page is SummaryPageViewModel))
            {
                if (page is DefineSeverityViewModel) // the program picker's names have their width
                    Assert.True(RunningApp.PumpUntil(() => Screen.All<Gandalf.Droid.Shared.ViewControls.LabelControl>(Fragment().View).Any(l => l.Text == "ProgramNameAllAround" && l.Width > 0)));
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
                ShownButtons.Tap(next);
                Assert.True(RunningApp.PumpUntil(() => Page() != page), $"stuck on {page}");
            }

            // On the summary the user types a title and sends the request to the dispenser.
            var summary = Assert.IsType<SummaryPageViewModel>(Page());
            summary.PageElements.OfType<TextEntryPageElementViewModel>().Single().TextViewModel.Text = new StringsIds(null, "Wind outdoors");
            ShownButtons.Tap(summary.Footer.ButtonList.Single(b => b.Label?.Text?.UITestID == "ROSNewRSRButtonSendToDispenser"));
            Assert.True(RunningApp.PumpUntil(() => Page() is ResultsPageViewModel));

            var held = Cloud.Await(Mvx.IoCProvider.Resolve<ICloudManager>().RSR.GetRSRStatusListAsync()).Single(r => r.Description == "Wind outdoors");
            Assert.Contains(held.HiId, paired.HearingModel.LiveHearingSystem.Instruments.Select(hi => hi.HIIDAsString));

            var results = (ResultsPageViewModel)Page();
            ShownButtons.Tap(results.Footer.ButtonList.Single());
            Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.Last() is Gandalf.Droid.MainActivity));
            Assert.DoesNotContain(ActivityThread.Activities, a => a is RSRActivity && !a.IsDestroyed);
        }

        private static object Page() => Fragment()?.ViewModel;

        private static MvxFragment Fragment() =>
            (ActivityThread.Activities.LastOrDefault() as RSRActivity)?.SupportFragmentManager.Fragments.OfType<MvxFragment>().LastOrDefault();
    }
}
