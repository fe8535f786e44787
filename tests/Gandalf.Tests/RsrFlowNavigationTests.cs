using System.Linq;
using Android.App;
using Gandalf.Droid.Areas.Personal.ROS;
using Gandalf.ROS.RSR;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Pages;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.Platforms.Android.Views.Fragments;
using Xunit;

namespace Gandalf.Tests
{
    [Collection(nameof(RunningApp))]
    public class RsrFlowNavigationTests
    {
        /// <summary>
        /// The request pages, from the launch page to the results, each come in RSRActivity on top
        /// of the ones before; closing the results page ends the flow: the pages and their activity
        /// close, back on the main screen.
        /// </summary>
        [Fact]
        public void ClosingTheResultsPageEndsTheRequestFlow()
        {
            _ = Mvx.IoCProvider.Resolve<IMvxNavigationService>().Navigate<LaunchViewModel>();
            Assert.True(RunningApp.PumpUntil(() => Shown() is LaunchViewModel launch && launch.Footer.ButtonList.Count > 1));

            while (Shown() is PageViewModelBase page && !(page is ResultsPageViewModel))
            {
                // A choice is made on each page until its way on (start, next, send) opens, then taken.
                var next = page.Footer.ButtonList.First(b => b.ButtonType == ToolbarButtonType.Navigation
                    || b.Label?.Text?.UITestID is "RemoteOptimizationRFXInstallationButtonStart" or "ROSNewRSRButtonSendToDispenser");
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
                Assert.True(RunningApp.PumpUntil(() => Shown() != page));
            }

            var results = Assert.IsType<ResultsPageViewModel>(Shown());
            results.Footer.ButtonList.Single().Click.Execute(results);
            Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.Last() is Gandalf.Droid.MainActivity));
            Assert.DoesNotContain(ActivityThread.Activities, a => a is RSRActivity && !a.IsDestroyed);
        }

        private static object Shown() =>
            (ActivityThread.Activities.LastOrDefault() as RSRActivity)?.SupportFragmentManager.Fragments.OfType<MvxFragment>().LastOrDefault()?.ViewModel;
    }
}
