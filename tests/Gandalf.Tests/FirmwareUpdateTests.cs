using System;
using System.Linq;
using System.Text;
using Android.App;
using Android.Views;
using CloudStandIn;
using CyveZo.App.Cloud;
using CyveZo.App.Model;
using CyveZo.XPlatform.CloudCommonData.Models;
using CyveZo.XPlatform.CommonDataFormatAPI;
using CyveZo.XPlatform.CommonDataFormatAPI.Models;
using Gandalf.Droid.Areas.Personal.RFT.Fragments;
using Gandalf.Managers;
using Gandalf.ROS.RFU;
using Gandalf.ROS.RFU.States;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Pages;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.Views;
using Xunit;

namespace Gandalf.Tests
{
    [Collection(nameof(RunningApp))]
    public class FirmwareUpdateTests
    {
        /// <summary>The buttons that take the update on: continue, accept, install, resume.</summary>
        private static readonly string[] WaysOn = { "RFUContinueButtonText", "RFUInstructionButtonAcceptAndContinue", "RemoteOptimizationRFXInstallationButtonInstall", "RemoteOptimizationRFXInstallationRetryButtonText" };


        /// <summary>In demo mode the aids' firmware update runs with its simulated package from the launch page to success.</summary>
        [Fact]
        public void InDemoModeTheFirmwareUpdateRunsToSuccess()
        {
            Android.OS.Looper.PrepareMainLooper();
            OpenLaunchAndStart();
            GoOnUntilSuccess();
            CloseSuccess();
        }

        /// <summary>
        /// Outside demo mode, the cloud offers a firmware package for both aids. The install stops as
        /// it begins because the left aid is switched off; the app is closed. When the app starts
        /// again, with the aid back on, its startup rules offer the update again; the user resumes
        /// it and it runs to success: both aids have the new firmware and the cloud knows.
        /// </summary>
        [Fact]
        public void AnAbortedFirmwareUpdateIsOfferedAgainAndResumesToSuccess()
        {
            using var paired = new PairedDemoInstruments();
            var update = PublishFirmware(paired.HearingModel.LiveHearingSystem, "1.1.0");
            ConsentTests.GiveConsent();
            var left = (HearingInstrument)paired.HearingModel.LiveHearingSystem.Left;
            try
            {
                OpenLaunchAndStart();
                GoOnUntil(page => page is RfuInstallViewModel && WayOn(page) != null);
                left.SetState(HearingInstrumentState.Disconnected);
                ShownButtons.Tap(WayOn(Page()));
                Assert.True(RunningApp.PumpUntil(() => ROSCacheHelperStartedFlows() == 1));
                Android.OS.Looper.PumpMainLoop(TimeSpan.FromSeconds(2));
                Assert.NotEqual("1.1.0", left.Info.FirmwareRevision);

                // The app is closed; a new start has no installation running, and the aid is on again.
                ActivityThread.Activities.Last().Finish();
                Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.Last() is Gandalf.Droid.MainActivity));
                InstallationStateMachine.ResetHasRunningInstances();
                left.SetState(HearingInstrumentState.Connected);
                var startup = Mvx.IoCProvider.Resolve<IStartupManager>();
                _ = startup.Start();
                Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.Last() is Gandalf.Droid.Areas.Personal.RFU.RfuResumeActivity));
                GoOnUntilSuccess();
                Assert.All(paired.HearingModel.LiveHearingSystem.Instruments, hi => Assert.Equal("1.1.0", hi.Info.FirmwareRevision));
                Assert.All(Cloud.Backend.GetRemoteUpdatesById(update), u => Assert.Equal(RFUStatus.RFUCode504, Enum.Parse<RFUStatus>(u.Status)));
                CloseSuccess();
                Assert.True(RunningApp.PumpUntil(() => !startup.IsRunning));
            }
            finally
            {
                left.SetState(HearingInstrumentState.Connected);
            }
        }

        /// <summary>The shown rows of the expandable element's details.</summary>
        private static View[] DetailRows(ExpandableInfoViewModel element) =>
            ShownButtons.Shown().Where(v => element.DetailsElements.Contains((v as IMvxBindingContextOwner)?.BindingContext?.DataContext)).ToArray();

        private static int ROSCacheHelperStartedFlows() => Gandalf.ROS.Common.ROSCacheHelper.RfuCache.StartedFlows.Count();

        /// <summary>The hearing care professional enables firmware updates and publishes a package for the instruments.</summary>
        private static string PublishFirmware(IHearingSystem system, string version)
        {
            var settings = Cloud.Backend.Settings;
            settings.RfuEnabled = true;
            Cloud.Backend.Settings = settings;
            var package = new RemoteFirmwareUpdatePackage();
            package.PackageContents.Add(new RemoteFirmwareUpdatePackageData
            {
                RfuType = RemotePackageDataTypeRFU.FirmwareUpdate,
                PayLoadContent = Serializer.Serialize(new FirmwareUpdatePackageData
                {
                    Certificate = Convert.ToBase64String(new byte[] { 1, 2, 3 }),
                    FirmwareData = new FirmwareUpdateData { FirmwareVersion = version, Data = Convert.ToBase64String(new byte[600]) },
                }),
            });
            var id = Guid.NewGuid().ToString();
            foreach (var hi in system.Instruments)
            {
                Cloud.Backend.PublishRemoteUpdate(new RemoteUpdateRecord
                {
                    Id = id, Kind = "RFU", HIID = hi.HIIDAsString, EarSide = hi.Side.ToString(), FirmwareVersion = version,
                    ReleaseNotes = "Clearer speech", PayloadData = Encoding.UTF8.GetBytes(package.SerializeData()),
                });
            }

            return id;
        }

        private void OpenLaunchAndStart()
        {
            Screen.TapPersonalMenuItem("MyCyvezoAssistMenuTitleFirmwareUpdates");
            RfuDetailsHeaderViewModel offer = null;
            Assert.True(RunningApp.PumpUntil(() => (offer = Page()?.PageElements.OfType<RfuDetailsHeaderViewModel>().FirstOrDefault(h => h.InstallButton != null)) != null));
            // "more info" opens the release notes and their date below it, and closes them again.
            var moreInfo = Page().PageElements.OfType<ExpandableInfoViewModel>().First();
            ShownButtons.Tap(moreInfo);
            View[] details = null;
            Assert.True(RunningApp.PumpUntil(() => (details = DetailRows(moreInfo)).Length == 2 && details.All(v => v.Width > 0 && v.Height > 0)), "the details do not show");
            Assert.All(details, v => Screen.InWindow(v, 0, 0));
            ShownButtons.Tap(moreInfo);
            Assert.True(RunningApp.PumpUntil(() => DetailRows(moreInfo).Length == 0), "the details stay");
            ShownButtons.Tap(offer.InstallButton);
        }

        /// <summary>Takes each page's way on until the condition holds; the checks and the installation go on by themselves.</summary>
        private static void GoOnUntil(Func<PageViewModelBase, bool> reached)
        {
            while (!reached(Page()))
            {
                var page = Page();
                var wayOn = WayOn(page);
                if (wayOn != null)
                    ShownButtons.Tap(wayOn);
                Assert.True(RunningApp.PumpUntil(() => Page() != page || WayOn(page) != wayOn || reached(page)), $"stuck on {page}");
            }
        }

        private static ToolbarButtonViewModel WayOn(PageViewModelBase page) =>
            page?.Footer.ButtonList.FirstOrDefault(b => WaysOn.Contains(b.Label?.Text?.UITestID));

        private static void GoOnUntilSuccess()
        {
            GoOnUntil(page => page is RfuSuccessViewModel);
            Assert.IsType<RfuSuccessFragment>(Fragment());
        }

        private static void CloseSuccess()
        {
            var success = Page();
            ShownButtons.Tap(success.Footer.ButtonList.Single());
            Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.Last() is Gandalf.Droid.MainActivity));
        }

        private static MvxFragment Fragment() =>
            (ActivityThread.Activities.LastOrDefault() as AndroidX.Fragment.App.FragmentActivity)?.SupportFragmentManager.Fragments.OfType<MvxFragment>().LastOrDefault();

        /// <summary>The page shown: the last page fragment of the update's activity, or the activity's own page.</summary>
        private static PageViewModelBase Page() =>
            (Fragment()?.ViewModel ?? (ActivityThread.Activities.LastOrDefault() as IMvxView)?.ViewModel) as PageViewModelBase;
    }
}
