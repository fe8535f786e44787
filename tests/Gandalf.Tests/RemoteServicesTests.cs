using System.Threading.Tasks;
using Gandalf.Managers;
using Gandalf.Managers.NPSManager;
using MvvmCross;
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
