/*
 * Drives the running app's push handling end to end. Each test pairs demo instruments, gives
 * consent and has the cloud backend publish an update, answer a request or open a rating. It then
 * feeds a push straight into the app's messaging service and taps the dialog and pages that
 * follow, as a user would. Helpers read the top activity's fragments and dialog view models, poll
 * with RunningApp.PumpUntil so the main loop runs the app's async work, and close pages through
 * the navigation service. All tests share one running app, so badges are compared against the
 * count read at each test's start, not against zero.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using CloudStandIn;
using CyveZo.App.Cloud;
using Firebase.Messaging;
using Gandalf.Droid.Areas.Personal.FittingRating;
using Gandalf.Droid.Areas.Personal.RFT.Fragments;
using Gandalf.Droid.Platform.Notifications;
using Gandalf.ROS;
using Gandalf.ROS.UpdatesAndRequests;
using Gandalf.ViewModels;
using Gandalf.ViewModels.Common.Pages;
using Gandalf.ViewModels.FittingRating;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.Views;
using Xunit;

namespace Gandalf.Tests
{
    /// <summary>
    /// Joins the collection whose single RunningApp fixture starts the app; tests of one xUnit
    /// collection never run in parallel.
    /// </summary>
    [Collection(nameof(RunningApp))]
    public class RemoteNotificationTests
    {
        /// <summary>
        /// Resolved per test instance, after the collection fixture has started the app and filled
        /// the container.
        /// </summary>
        private readonly IMvxNavigationService navigation = Mvx.IoCProvider.Resolve<IMvxNavigationService>();

        /// <summary>
        /// Once the instruments are paired, the cloud holds the phone's registration with both
        /// instruments and its push token. A push announcing new settings, answered "later", badges
        /// the Personal tab and its updates-and-requests item; once the user has opened the update,
        /// both badges are gone.
        /// </summary>
        [Fact]
        public void TheRegistrationHoldsTheInstrumentsAndNewSettingsAreBadgedUntilOpened()
        {
            using var paired = new PairedDemoInstruments();
            ConsentTests.GiveConsent();
            var device = Cloud.Backend.FindDevice(Cloud.Manager.MobileDeviceId);
            // Both sides are sorted by HIID, so the order in which the instruments were registered
            // does not matter.
            Assert.Equal(paired.HearingModel.LiveHearingSystem.Instruments.Select(hi => (hi.HIIDAsString, hi.Side.ToString())).OrderBy(i => i.Item1),
                device.Instruments.Select(i => (i.HIID, i.EarSide)).OrderBy(i => i.Item1));
            Assert.False(string.IsNullOrEmpty(device.PNSHandle));

            var main = (MainViewModel)((IMvxView)ActivityThread.Activities.Last()).ViewModel;
            // A missing badge counts as zero; earlier tests may have left badges, so this is the
            // baseline.
            var before = main.MyBrandNameBadge ?? 0;
            PublishUpdate(paired, "Less wind noise", "New");
            Push("RFT");
            // The first button leaves the update unopened, which is what keeps both badges up.
            ShownButtons.Tap(Dialog("ROSAlertTitleNewFittingAvailable").Buttons.First());
            Assert.True(RunningApp.PumpUntil(() => main.MyBrandNameBadge > before));
            Assert.NotNull(UpdatesItemBadge(main));

            Screen.TapPersonalMenuItem("MyCyvezoAssistMenuTitleSettingsAndRequests");
            UpdateAndRequestPageElementViewModel card = null;
            // The card is assigned inside the condition so the element found by polling can be
            // tapped afterwards.
            Assert.True(RunningApp.PumpUntil(() => (card = (Page() as UpdatesAndRequestsViewModel)?.PageElements.OfType<UpdateAndRequestPageElementViewModel>().FirstOrDefault(c => c.Title.Text.Text == "Less wind noise")) != null));
            ShownButtons.Tap(card.Action);
            Assert.True(RunningApp.PumpUntil(() => Page() is Gandalf.ROS.RFTDetailsViewModel details && details.Footer.ButtonList.Any()));
            // Closing the updates list's view model also removes the details above it, which
            // brings back MainActivity.
            Cloud.Await(navigation.Close(Fragments().OfType<UpdatesAndRequestsFragment>().Single().ViewModel));
            Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.Last() is Gandalf.Droid.MainActivity));
            Assert.True(RunningApp.PumpUntil(() => (main.MyBrandNameBadge ?? 0) == before && UpdatesItemBadge(main) == null));
        }

        /// <summary>
        /// Pushes announce what the hearing care professional did, and the user's tap takes them
        /// there: an answered request opens its details with the answer (their close X leads back), new settings open the
        /// updates list, and a rating request opens the fitting rating.
        /// </summary>
        [Fact]
        public void EachRemoteNotificationTakesTheUserToWhatItAnnounces()
        {
            using var paired = new PairedDemoInstruments();
            ConsentTests.GiveConsent();
            // A request sent and synced, as the request flow's summary page does.
            var request = Cloud.Await(Cloud.Manager.RSR.SendRSRAsync(null, Earside.Left, "Echo", "My voice echoes"));
            Cloud.Await(Gandalf.ROS.Common.ROSCacheHelper.SynchronizeRsrCount());
            // The reply closes the request, which the CloseRSR push below then announces by its
            // id.
            Cloud.Backend.ReplyToServiceRequest(request.Id, "Try the quieter program", "Closed");
            Push("CloseRSR", request.Id);
            // On this dialog the last button opens the request; the assertion waits for the answer
            // text in its details.
            ShownButtons.Tap(Dialog("ROSAlertNewFittingRequestTitle").Buttons.Last());
            Assert.True(RunningApp.PumpUntil(() => (Page() as Gandalf.ROS.RSRDetailsViewModel)?.Items.OfType<MessagePageElementViewModel>().Any(m => m.Message.Text.Text == "Try the quieter program") == true));
            // The details are the first page: their close X returns to the main screen.
            ShownButtons.Tap(((Gandalf.ROS.RSRDetailsViewModel)Page()).Footer.ButtonList.Single());
            Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.Last() is Gandalf.Droid.MainActivity));

            PublishUpdate(paired, "Brighter music", "NewUserConfiguration");
            Push("RFT");
            // Here the last button opens the updates list, unlike the first test, where the first
            // button only badged it.
            ShownButtons.Tap(Dialog("ROSAlertTitleNewFittingAvailable").Buttons.Last());
            Assert.True(RunningApp.PumpUntil(() => (Page() as UpdatesAndRequestsViewModel)?.PageElements.OfType<UpdateAndRequestPageElementViewModel>().Any(c => c.Title.Text.Text == "Brighter music") == true));
            Leave();

            // An open first-fit rating for this phone gives the RFTRating push something to show.
            Cloud.Backend.SaveFittingRating(new FittingRatingRecord { MobileDeviceId = Cloud.Manager.MobileDeviceId, Status = "Open", IsFirstFit = true });
            Push("RFTRating");
            ShownButtons.Tap(Dialog("FPRTitle").Buttons.First());
            Assert.True(RunningApp.PumpUntil(() => Fragments().LastOrDefault() is FittingRatingSatisfactionFragment));
            var rating = (FittingRatingParentViewModel)((IMvxView)ActivityThread.Activities.Last()).ViewModel;
            // The header's first button starts the abort, and the abort dialog's first button
            // confirms it.
            ShownButtons.Tap(rating.HeaderViewModel.ButtonList.First());
            ShownButtons.Tap(Dialog("FPRAbortAlertHeader").Buttons.First());
            Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.Last() is Gandalf.Droid.MainActivity));
        }

        /// <summary>
        /// New settings and an answered request announced while the user is on a call are badged once
        /// the call is over: each push adds one to the badge. Opening the updates list clears it again.
        /// </summary>
        [Fact]
        public void PushesDuringACallAreBadgedOnceEach()
        {
            using var paired = new PairedDemoInstruments();
            ConsentTests.GiveConsent();
            var (cloud, phone) = LiveCallTests.Registered();
            var before = Main().MyBrandNameBadge ?? 0;
            var call = LiveCallTests.Answer(cloud, cloud.StartLiveSession(phone, "Dr. Ada"));
            Push("RFT");
            Push("CloseRSR", "1");
            LiveCallTests.HangUp(call);
            // A fixed wait rather than a condition: the exact count of two is checked only after
            // any further badging has had time to run.
            Android.OS.Looper.PumpMainLoop(System.TimeSpan.FromSeconds(2));
            Assert.Equal(before + 2, Main().MyBrandNameBadge);

            Screen.TapPersonalMenuItem("MyCyvezoAssistMenuTitleSettingsAndRequests");
            Assert.True(RunningApp.PumpUntil(() => UpdatesItemBadge(Main()) == null));
            Leave();
            Assert.True(RunningApp.PumpUntil(() => (Main().MyBrandNameBadge ?? 0) == before));
        }

        /// <summary>
        /// Picks the last MainActivity rather than the top activity, so it still works while
        /// another activity is on top.
        /// </summary>
        private static MainViewModel Main() => (MainViewModel)((IMvxView)ActivityThread.Activities.Last(a => a is Gandalf.Droid.MainActivity)).ViewModel;

        private static void PublishUpdate(PairedDemoInstruments paired, string description, string status)
        {
            // One id for all instruments, so the per-side records form one update.
            var id = System.Guid.NewGuid().ToString();
            foreach (var hi in paired.HearingModel.LiveHearingSystem.Instruments)
            {
                Cloud.Backend.PublishRemoteUpdate(new RemoteUpdateRecord
                {
                    Id = id, Kind = "RFT", HIID = hi.HIIDAsString, EarSide = hi.Side.ToString(), Description = description, Status = status,
                    Packages = { new FittingPackageRecord { Type = "NewFitting", AuthenticationData = new byte[] { 1 }, PayloadData = new byte[] { 2 }, CreatedAt = System.DateTimeOffset.UtcNow } },
                });
            }
        }

        /// <summary>A push from the cloud reaches the app's messaging service.</summary>
        internal static void Push(string type, string rsrId = null)
        {
            // The type goes under both keys; a request id is added only when one is given.
            var data = new Dictionary<string, string> { ["gn-type"] = type, ["message"] = type };
            if (rsrId != null)
            {
                data["gn-rsr-id"] = rsrId;
            }

            // Calls the receiver directly, the way Firebase would deliver a message, with "cloud"
            // as its sender.
            new PushNotificationReceiver().OnMessageReceived(new RemoteMessage("cloud", data));
        }

        internal static DialogViewModel Dialog(string title)
        {
            DialogViewModel shown = null;
            // Polls the newest dialog view model among the top activity's fragments until its
            // title's UI test id matches; the message names the missing dialog.
            Assert.True(RunningApp.PumpUntil(() => (shown = Fragments().OfType<IMvxView>().Select(f => f.ViewModel).OfType<DialogViewModel>().LastOrDefault())?.TitleViewModel?.Text?.UITestID == title),
                $"no dialog {title}");
            return shown;
        }

        private static Gandalf.ViewModels.UpdatesAndRequests.BadgeViewModel UpdatesItemBadge(MainViewModel main)
        {
            // The menu is rebuilt first so the badge reflects the latest state; Single throws if
            // the item is missing or appears twice.
            main.Personal.UpdateMenu();
            return main.Personal.Menu.Groups.SelectMany(g => g.Items).OfType<MenuItemViewModel>().Single(i => i.Text.UITestID == "MyCyvezoAssistMenuTitleSettingsAndRequests").Badge;
        }

        /// <summary>Back from the page shown to the main screen.</summary>
        private void Leave()
        {
            // Reverse closes the topmost page first; ToList takes a snapshot, because closing
            // changes the fragment list being read.
            foreach (var page in Fragments().OfType<MvxFragment>().Select(f => f.ViewModel).Reverse().ToList())
            {
                Cloud.Await(navigation.Close(page));
            }

            Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.Last() is Gandalf.Droid.MainActivity));
        }

        /// <summary>
        /// Empty when there is no activity or the top one is not a FragmentActivity.
        /// </summary>
        private static IEnumerable<AndroidX.Fragment.App.Fragment> Fragments() =>
            (ActivityThread.Activities.LastOrDefault() as AndroidX.Fragment.App.FragmentActivity)?.SupportFragmentManager.Fragments ?? Enumerable.Empty<AndroidX.Fragment.App.Fragment>();

        /// <summary>
        /// The view model of the topmost MvvmCross fragment, or null when none is shown.
        /// </summary>
        private static object Page() => Fragments().OfType<MvxFragment>().LastOrDefault()?.ViewModel;
    }
}
