using System;
using System.Linq;
using Android.App;
using CloudStandIn;
using Gandalf.Droid.Areas.Personal.FittingRating;
using Gandalf.ViewModels.FittingRating;
using MvvmCross.Platforms.Android.Views.Fragments;
using Xunit;

namespace Gandalf.Tests
{
    [Collection(nameof(RunningApp))]
    public class FittingRatingTests
    {
        /// <summary>
        /// Outside demo mode, the hearing care professional asks for a rating of a new fitting;
        /// the user answers later, opens it from the Personal tab, rates it happy and better than the
        /// last one: it is uploaded, and the flow ends on the thank-you page (and stays there) with the
        /// rating held by the cloud.
        /// </summary>
        [Fact]
        public void AFittingRatedHappyAndBetterIsUploadedAndEndsOnThankYou()
        {
            using var paired = new PairedDemoInstruments();
            ConsentTests.GiveConsent();
            Cloud.Backend.SaveFittingRating(new FittingRatingRecord { MobileDeviceId = Cloud.Manager.MobileDeviceId, Status = "Open", IsFirstFit = false });

            RemoteNotificationTests.Push("RFTRating");
            ShownButtons.Tap(RemoteNotificationTests.Dialog("FPRTitle").Buttons[1]); // later: the rating waits on the Personal tab
            Screen.TapPersonalMenuItem("FPRHeader");
            Assert.True(RunningApp.PumpUntil(() => (Shown()?.ViewModel as FittingRatingSatisfactionViewModel)?.IsLoading == false));
            Assert.True(RunningApp.PumpUntil(() => Shown().View.FindViewById(Droid.Resource.Id.happyChoice).FindViewById(Droid.Resource.Id.satisfactionChoiceImage).Height > 1)); // its icon
            Screen.Tap(Shown().View.FindViewById(Droid.Resource.Id.happyChoice).FindViewById(Droid.Resource.Id.clickController));
            Assert.True(RunningApp.PumpUntil(() => Shown() is FittingRatingCompareFragment));
            Screen.Tap(Shown().View.FindViewById(Droid.Resource.Id.layoutChoice3).FindViewById(Droid.Resource.Id.layoutChoiceRow));
            Assert.True(RunningApp.PumpUntil(() => Shown() is FittingRatingSuccessFragment));
            Android.OS.Looper.PumpMainLoop(TimeSpan.FromSeconds(1));
            Assert.IsType<FittingRatingSuccessFragment>(Shown());
            Assert.True(Shown().View.FindViewById(Droid.Resource.Id.checkMarkImage).Height > 1); // its check mark

            var rating = Cloud.Backend.GetFittingRating(Cloud.Manager.MobileDeviceId);
            Assert.Equal(("Submitted", "Happy", "NewFittingSuperior"), (rating.Status, rating.Value, rating.FittingComparison));
            var parent = (FittingRatingParentViewModel)((MvvmCross.Views.IMvxView)ActivityThread.Activities.Last()).ViewModel;
            ShownButtons.Tap(parent.FooterViewModel.ButtonList.Single());
            Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.Last() is Gandalf.Droid.MainActivity));
        }

        private static MvxFragment Shown() =>
            (ActivityThread.Activities.LastOrDefault() as FittingRatingActivity)?.SupportFragmentManager.Fragments.OfType<MvxFragment>().LastOrDefault();
    }
}
