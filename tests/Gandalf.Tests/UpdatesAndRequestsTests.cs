using System;
using System.Linq;
using Android.App;
using CloudStandIn;
using CyveZo.App.Cloud;
using Gandalf.Droid.Areas.Personal.RFT.Fragments;
using Gandalf.Droid.Areas.Personal.ROS;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.ROS.InstallRfx;
using Gandalf.ROS.UpdatesAndRequests;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Pages;
using MvvmCross.Platforms.Android.Views.Fragments;
using Xunit;

namespace Gandalf.Tests
{
    [Collection(nameof(RunningApp))]
    public class UpdatesAndRequestsTests
    {
        /// <summary>In demo mode the list shows the demo update, ready to install, and the offer to restore the fitting before it.</summary>
        [Fact]
        public void InDemoModeTheListShowsTheDemoUpdateAndItsRestoreOffer()
        {
            Android.OS.Looper.PrepareMainLooper();
            var list = OpenList();
            var cards = list.PageElements.OfType<UpdateAndRequestPageElementViewModel>().ToList();
            Assert.Contains(cards, c => c.StatusText.Text.UITestID == "RemoteOptimizationRFTStatusSentToApp" && c.IsHot && c.Action.Label.Text.UITestID == "ROSGeneralInstallActionButtonTitle");
            Assert.Contains(cards, c => c.Title.Text.UITestID == "ROSRollbackRestore");
            ShownButtons.Tap(list.Footer.ButtonList.Single());
            Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.Last() is Gandalf.Droid.MainActivity));
        }

        /// <summary>
        /// Outside demo mode, an update the hearing care professional sent is listed, ready to
        /// install; the user installs it from its details through the install pages to success: both
        /// instruments hold its fitting, and the cloud knows it is applied.
        /// </summary>
        [Fact]
        public void AnUpdateFromTheCloudIsInstalledFromItsDetailsToSuccess()
        {
            using var paired = new PairedDemoInstruments();
            ConsentTests.GiveConsent();
            var fitting = new byte[700];
            new Random().NextBytes(fitting);
            var update = Guid.NewGuid().ToString();
            foreach (var hi in paired.HearingModel.LiveHearingSystem.Instruments)
            {
                Cloud.Backend.PublishRemoteUpdate(new RemoteUpdateRecord
                {
                    Id = update, Kind = "RFT", HIID = hi.HIIDAsString, EarSide = hi.Side.ToString(), Description = "Softer voices", Status = "NewUserConfiguration",
                    Packages = { new FittingPackageRecord { Type = "NewFitting", AuthenticationData = new byte[] { 7 }, PayloadData = fitting, CreatedAt = DateTimeOffset.UtcNow } },
                });
            }

            var card = OpenList().PageElements.OfType<UpdateAndRequestPageElementViewModel>().Single(c => c.Title.Text.Text == "Softer voices");
            Assert.True(card.IsHot);
            ShownButtons.Tap(card.Action);
            Assert.True(RunningApp.PumpUntil(() => Page() is Gandalf.ROS.RFTDetailsViewModel details && details.Footer.ButtonList.Any()));
            // Each page's way on is taken; the checks and the installation go on by themselves.
            while (Page() is PageViewModelBase page && !(page is RftSuccessViewModel))
            {
                if (page is InstallGuideViewModel guide) // its billboard: header, instructions and picture, each with a size
                {
                    var billboard = guide.BillboardViewModel;
                    Assert.True(RunningApp.PumpUntil(() => new object[] { billboard.HeaderLabel, billboard.InstructionLabel1, billboard.Image, billboard.InstructionLabel2 }.All(m => Views.Find<Android.Views.View>(Fragment().View)
                        .Any(v => ((v as LabelControl)?.DataContext ?? (v as ImageControl)?.DataContext) == m && v.Width > 0 && v.Height > 0 && Screen.InWindow(v, 0).Window != null))), "the install guide shows no billboard");
                }
                if (page is InstallationViewModel) // the percentage under the bar reads with a text's height, and the phone above it with a size, while the install runs (a few ms here)
                {
                    LabelControl percent = null;
                    while (Page() == page && (percent = Views.Find<LabelControl>(Fragment().View).FirstOrDefault(l => l.Parent is Gandalf.Droid.Areas.Personal.RFT.CellViews.RfxConnectionProgressView && l.Text.Length > 0 && !l.IsLayoutRequested)) == null)
                        Android.OS.Looper.PumpMainLoop(TimeSpan.FromMilliseconds(1));
                    Assert.True(percent != null, "the install shows no percentage");
                    Assert.True(percent.Height >= (int)(percent.TextSize * 1.2f), $"the percentage is {percent.Height} px high");
                    var phone = Fragment().View.FindViewById<ImageControl>(Gandalf.Droid.Resource.Id.MobileImageControl);
                    Assert.True(phone.IsShown && phone.Width > 0 && phone.Height > 0, $"the install's phone is {phone.Width}x{phone.Height}");
                }
                var wayOn = page.Footer.ButtonList.SingleOrDefault(b => b.ButtonType == ToolbarButtonType.Navigation || b.Label?.Text?.UITestID == "ROSRftDetailsContinueButton");
                if (wayOn != null)
                    ShownButtons.Tap(wayOn);
                var until = DateTime.UtcNow.AddSeconds(90); // finely, so the install's page is seen
                while (Page() == page && DateTime.UtcNow < until)
                    Android.OS.Looper.PumpMainLoop(TimeSpan.FromMilliseconds(1));
                Assert.True(Page() != page, $"stuck on {page}");
            }

            var success = (RftSuccessViewModel)Page();
            Assert.IsType<RftSuccessFragment>(Fragment());
            Assert.All(paired.HearingModel.LiveHearingSystem.Instruments, hi => Assert.Equal(fitting, hi.FittingData));
            Assert.All(Cloud.Backend.GetRemoteUpdatesById(update), u => Assert.Equal(RFTStatus.Delivered_303, Enum.Parse<RFTStatus>(u.Status)));
            ShownButtons.Tap(success.Footer.ButtonList.Single());
            Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.Last() is Gandalf.Droid.MainActivity));
            // Home tells the program is updated; its OK closes the notice.
            Screen.Tap(Screen.Main.BottomMenu.HomeTab);
            var notice = Screen.All<Gandalf.Droid.Areas.Home.Notification.NotificationView>(Screen.Main.Window.DecorView).Single();
            Assert.True(RunningApp.PumpUntil(() => notice.IsShown && notice.Shows("ROSNewRSRNotificationProgramUpdatedHeader")));
            Screen.Tap(Screen.All<ButtonControl>(notice).Single());
            Assert.True(RunningApp.PumpUntil(() => notice.Visibility == Android.Views.ViewStates.Gone), "the notice stays");
        }

        /// <summary>
        /// Outside demo mode, the request the hearing care professional answered is read from the
        /// Closed list, and Back from it returns to the list.
        /// </summary>
        [Fact]
        public void BackFromAnAnsweredRequestReturnsToTheList()
        {
            using var paired = new PairedDemoInstruments();
            ConsentTests.GiveConsent();
            var request = Cloud.Await(Cloud.Manager.RSR.SendRSRAsync(null, Earside.Left, "Echo", "My voice echoes"));
            Cloud.Backend.ReplyToServiceRequest(request.Id, "Try the quieter program", "Closed");
            var list = OpenList(l => true);
            Screen.Tap(Fragment().View.FindViewById(Gandalf.Droid.Resource.Id.segmentedControl), 0.75f);
            UpdateAndRequestPageElementViewModel card = null;
            Assert.True(RunningApp.PumpUntil(() => (card = list.PageElements.OfType<UpdateAndRequestPageElementViewModel>().FirstOrDefault(c => c.Title.Text.Text == "Echo")) != null));
            ShownButtons.Tap(card.Action);
            Assert.True(RunningApp.PumpUntil(() => Page() is Gandalf.ROS.RSRDetailsViewModel));

            ActivityThread.Activities.Last().OnBackPressed();
            Assert.True(RunningApp.PumpUntil(() => Page() == list && Fragment().View.IsAttachedToWindow));
            ShownButtons.Tap(list.Footer.ButtonList.Single());
            Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.Last() is Gandalf.Droid.MainActivity));
        }

        /// <summary>The user opens updates and requests from the Personal tab; the list shows (with its cards, unless told otherwise).</summary>
        private static UpdatesAndRequestsViewModel OpenList(Func<UpdatesAndRequestsViewModel, bool> shown = null)
        {
            Screen.TapPersonalMenuItem("MyCyvezoAssistMenuTitleSettingsAndRequests");
            shown ??= list => list.PageElements.OfType<UpdateAndRequestPageElementViewModel>().Any();
            Assert.True(RunningApp.PumpUntil(() => Page() is UpdatesAndRequestsViewModel list && shown(list) && Fragment().View?.IsAttachedToWindow == true));
            Assert.IsType<UpdatesAndRequestsFragment>(Fragment());
            return (UpdatesAndRequestsViewModel)Page();
        }

        private static MvxFragment Fragment() =>
            (ActivityThread.Activities.LastOrDefault() as RSRActivity)?.SupportFragmentManager.Fragments.OfType<MvxFragment>().LastOrDefault();

        private static object Page() => Fragment()?.ViewModel;
    }
}
