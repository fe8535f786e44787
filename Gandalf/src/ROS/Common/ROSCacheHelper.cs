/*
 * Hands out the app's RFT, RSR, RSR-request and RFU caches, choosing the demo or the live instance
 * on every access from the current demo-mode flag. Each instance is built only on first use, and
 * the demo instances keep separate data from the live ones. The static constructor resolves the
 * cloud manager and subscribes to demo-mode and hearing-system change events. Any fitting or
 * configuration change empties the live RFT and RSR caches unless a BeginApplyRft/EndApplyRft
 * bracket is open. It also computes the notification badge count, counts recent open RSRs and
 * refreshes RSR statuses from the cloud.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.ROS.RFU;
using Gandalf.ROS.RSR;
using CyveZo.App.Cloud;
using CyveZo.App.Common;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;
using MvvmCross;

namespace Gandalf.ROS.Common
{
    public static class ROSCacheHelper
    {
        private static readonly ILogger logger = LogProvider.LogManager.GetLogger(typeof(ROSCacheHelper));

        /// <summary>
        /// Creating a cache reads its file, so each Lazy defers that disk read until the first
        /// access to the matching property.
        /// </summary>
        private static readonly Lazy<RftCache> rftCacheLazy = new Lazy<RftCache>(() => new RftCache());
        private static readonly Lazy<RsrCache> rsrCacheLazy = new Lazy<RsrCache>(() => new RsrCache());
        private static readonly Lazy<RsrRequestCache> rsrRequestsCacheLazy = new Lazy<RsrRequestCache>(() => new RsrRequestCache());
        private static readonly Lazy<RfuCache> rfuCacheLazy = new Lazy<RfuCache>(() => new RfuCache());
        private static readonly Lazy<RftCache> demoRftCacheLazy = new Lazy<RftCache>(() => new DemoRftCache());
        private static readonly Lazy<RsrCache> demoRsrCacheLazy = new Lazy<RsrCache>(() => new DemoRsrCache());
        private static readonly Lazy<RsrRequestCache> demoRsrRequestCacheLazy = new Lazy<RsrRequestCache>(() => new DemoRsrRequestCache());
        private static readonly Lazy<RfuCache> demoRfuCacheLazy = new Lazy<RfuCache>(() => new DemoRfuCache());

        /// <summary>
        /// Runs on the first use of this class, so ICloudManager and IHearingModel must already be
        /// registered in the MvvmCross container by then.
        /// </summary>
        static ROSCacheHelper()
        {
            CloudManager = Mvx.IoCProvider.Resolve<ICloudManager>();
            DemoModeHelper.IsInDemoModeChanged += DemoModeChanged;

            var hearingModel = Mvx.IoCProvider.Resolve<IHearingModel>();
            hearingModel.LiveHearingSystem.HearingSystemConfigurationChanged += LiveHearingSystem_HearingSystemConfigurationChanged;
            hearingModel.LiveHearingSystem.HearingSystemFittingChanged += LiveHearingSystem_HearingSystemFittingChanged;
        }

        /// <summary>
        /// The flag is read on every access, so callers should not keep a returned cache across a
        /// demo-mode switch.
        /// </summary>
        public static RftCache RftCache => DemoModeHelper.IsInDemoMode ? demoRftCacheLazy.Value : rftCacheLazy.Value;
        public static RsrCache RsrCache => DemoModeHelper.IsInDemoMode ? demoRsrCacheLazy.Value : rsrCacheLazy.Value;
        public static RsrRequestCache RsrRequestCache => DemoModeHelper.IsInDemoMode ? demoRsrRequestCacheLazy.Value : rsrRequestsCacheLazy.Value;
        public static RfuCache RfuCache => DemoModeHelper.IsInDemoMode ? demoRfuCacheLazy.Value : rfuCacheLazy.Value;

        /// <summary>
        /// Read by RftCache.ActiveItems to check ROS availability and the currently registered
        /// instruments.
        /// </summary>
        internal static ICloudManager CloudManager { get; set; }

        /// <summary>
        /// A single flag, not a counter: a nested Begin, Begin, End sequence leaves it false.
        /// </summary>
        private static bool IsApplyingRft { get; set; }

        /// <summary>
        /// Badge = new active RFTs + new, closed, active RSRs that no cached RFT refers to.
        /// Example: one new RFT and three new closed RSRs, one of them linked to an RFT, gives 1 +
        /// 2 = 3. The RFT part is 0 or 1, because ActiveItems yields at most one item.
        /// </summary>
        public static void UpdateNotificationsCount()
        {
            //update badge
            var count = RftCache.ActiveItems.Count(x => x.IsNew) + RsrCache.ActiveItems.Where(x => x.IsNew && x.RsrData.Status == RSRStatus.Closed).Count(rsr => !RftCache.HasRftForRsr(rsr));
            var badgeManager = Mvx.IoCProvider.GetSingleton<IBadgeManager>();
            var countKey = "CloudUpdatesAndRequests";
            badgeManager.SetCount(count, countKey);

            // The push counter is always reset to zero here, and both keys are persisted by Save.
            countKey = "RftPushCountKey";
            badgeManager.SetCount(0, countKey);
            badgeManager.Save();
        }
        /// <summary>
        /// Call before writing an RFT to the instruments, so the fitting and configuration events
        /// it triggers do not wipe the caches; pair it with EndApplyRft.
        /// </summary>
        public static void BeginApplyRft()
        {
            logger.Trace("BeginApplyRft");
            IsApplyingRft = true;
        }

        public static void EndApplyRft()
        {
            logger.Trace("EndApplyRft");
            IsApplyingRft = false;
        }

        /// <summary>
        /// Uses every item, not ActiveItems, and counts those not closed and received within the
        /// last 30 days of local time.
        /// </summary>
        public static int GetRsrCount()
        {
            var startDate = DateTimeOffset.Now.Subtract(TimeSpan.FromDays(30));
            int rsrCount = RsrCache.Items.Count(x => !x.IsClosed && x.RsrData.ReceivedDate >= startDate);
            return rsrCount;
        }

        /// <summary>
        /// Fetches the status of all RSR's. 
        /// </summary>
        public static async Task SynchronizeRsrCount()
        {
            // Singleton.Get yields a task for the manager, hence the double await; the result
            // replaces statuses in whichever RSR cache demo mode selects, and Save persists it.
            var items = await (await Singleton.Get<ICloudManager>()).RSR.GetRSRStatusListAsync();
            RsrCache.Update(items.Select(x => new RsrViewModel(x)));
            RsrCache.Save();
        }

        /// <summary>
        /// The badge is recomputed only when leaving demo mode; entering it changes nothing here.
        /// </summary>
        private static void DemoModeChanged(object sender, EventArgs e)
        {
            //update badge
            if (!DemoModeHelper.IsInDemoMode)
            {
                UpdateNotificationsCount();
            }
        }

        private static void LiveHearingSystem_HearingSystemFittingChanged()
        {
            logger.Trace("LiveHearingSystem_HearingSystemFittingChanged");
            HandleRefittedInstruments();
        }

        private static void LiveHearingSystem_HearingSystemConfigurationChanged(HearingSystemConfiguration hearingSystemConfiguration)
        {
            logger.Trace("LiveHearingSystem_HearingSystemConfigurationChanged");
            HandleRefittedInstruments();
        }

        /// <summary>
        /// Each source is queried in its own try block, so a failure in one is logged and counted
        /// as false without hiding the other.
        /// </summary>
        internal static bool HasOngoingInstallations()
        {
            var isOngoingRFT = false;

            try
            {
                isOngoingRFT = Mvx.IoCProvider.GetSingleton<RfxFlowManager>().HasOngoingInstallations;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to get MVX singleton RfxFlowManager");
            }

            var isOngoingRFU = false;

            try
            {
                isOngoingRFU = RfuCache.StartedFlows.Any();
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to get started flows from RfuCache");
            }

            logger.Trace($"HasOngoingInstallations: RFT = {isOngoingRFT}; RFU = {isOngoingRFU}");
            return isOngoingRFT || isOngoingRFU;
        }

        /// <summary>
        /// Uses the live Lazy fields directly, so the live caches are cleared and saved as empty
        /// even in demo mode, and are created here if not yet used.
        /// </summary>
        private static void HandleRefittedInstruments()
        {
            if (IsApplyingRft)
            {
                logger.Trace($"HandleRefittedInstruments exit because {nameof(IsApplyingRft)} is true");
                return;
            }
            logger.Trace("HandleRefittedInstruments");

            //clear the caches
            rftCacheLazy.Value.Items.Clear();
            rftCacheLazy.Value.Save();
            rsrCacheLazy.Value.Items.Clear();
            rsrCacheLazy.Value.Save();
        }
    }
}
