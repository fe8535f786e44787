using System.Linq;
using System.Threading.Tasks;
using Gandalf.Managers;
using Gandalf.Managers.NPSManager;
using Gandalf.ViewModels.NPS;
using MvvmCross;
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

            // The survey's dialogs, once shown, close as their own buttons close them.
            var navigation = Mvx.IoCProvider.Resolve<MvvmCross.Navigation.IMvxNavigationService>();
            IMvxViewModel[] Dialogs() => ((AndroidX.Fragment.App.FragmentActivity)Android.App.ActivityThread.Activities.Last()).SupportFragmentManager.Fragments
                .OfType<IMvxView>().Select(f => f.ViewModel).Where(vm => vm is NPSRatingDialogViewModel || vm is NPSRatingDetailsDialogViewModel).ToArray();
            Assert.True(RunningApp.PumpUntil(() => Dialogs().OfType<NPSRatingDetailsDialogViewModel>().Any()));
            foreach (var dialog in Dialogs())
            {
                _ = navigation.Close(dialog);
            }

            Assert.True(RunningApp.PumpUntil(() => Dialogs().Length == 0));
        }

        [Fact]
        public async Task ASurveyScoreOfSevenOffersTheStoreRatingOnce()
        {
            await SubmitSurvey(7);
            var rating = Mvx.IoCProvider.Resolve<IAppRatingManager>();

            Assert.True(rating.CanShowStoreRating());
            await rating.ShowStoreRatingAsync();
            Assert.False(rating.CanShowStoreRating());
        }

        [Fact]
        public async Task ASurveyScoreBelowSevenDoesNotOfferTheStoreRating()
        {
            await SubmitSurvey(6);

            Assert.False(Mvx.IoCProvider.Resolve<IAppRatingManager>().CanShowStoreRating());
        }
    }
}
