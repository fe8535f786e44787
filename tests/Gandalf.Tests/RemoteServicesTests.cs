using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using AndroidX.Fragment.App;
using Gandalf.Managers;
using Gandalf.Managers.NPSManager;
using Gandalf.ViewModels.NPS;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using Xunit;

namespace Gandalf.Tests
{
    [Collection(nameof(RunningApp))]
    public class RemoteServicesTests
    {
        private static async Task SubmitSurvey(int score)
        {
            var nps = Mvx.IoCProvider.Resolve<INPSManager>();
            Mvx.IoCProvider.Resolve<IAppRatingManager>().ResetStoreRating();
            nps.ResetNPSValues();
            await await nps.StartNPSFlow();
            nps.NPSFlowEvents.RaiseUserSelectedNPSRatingAndContinued(score);
            nps.NPSFlowEvents.RaiseUserSubmittedNPSAnswers("fine");
        }

        /// <summary>The survey's dialogs close, as their own buttons close them when the user answers.</summary>
        private static async Task CloseSurveyDialogs()
        {
            Assert.True(RunningApp.PumpUntil(() => ShownSurveyDialogs().OfType<NPSRatingDetailsDialogViewModel>().Any()));
            foreach (var dialog in ShownSurveyDialogs().ToList())
                await Mvx.IoCProvider.Resolve<IMvxNavigationService>().Close(dialog);
            Assert.True(RunningApp.PumpUntil(() => !ShownSurveyDialogs().Any()));
        }

        private static IEnumerable<IMvxViewModel> ShownSurveyDialogs() =>
            ((FragmentActivity)ActivityThread.Activities.Last()).SupportFragmentManager.Fragments.OfType<IMvxView>()
                .Select(f => f.ViewModel).Where(vm => vm is NPSRatingDialogViewModel || vm is NPSRatingDetailsDialogViewModel);

        [Fact]
        public async Task ASurveyScoreOfSevenOffersTheStoreRatingOnce()
        {
            await SubmitSurvey(7);
            var rating = Mvx.IoCProvider.Resolve<IAppRatingManager>();

            Assert.True(rating.CanShowStoreRating());
            await rating.ShowStoreRatingAsync();
            Assert.False(rating.CanShowStoreRating());
            await CloseSurveyDialogs();
        }

        [Fact]
        public async Task ASurveyScoreBelowSevenDoesNotOfferTheStoreRating()
        {
            await SubmitSurvey(6);

            Assert.False(Mvx.IoCProvider.Resolve<IAppRatingManager>().CanShowStoreRating());
            await CloseSurveyDialogs();
        }
    }
}
