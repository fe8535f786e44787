/*
 * Hosts the app's tabbed main screen: it builds the Home, Connectivity, Personal and More child
 * view models, holds the selected tab index and keeps a nullable badge count from the badge
 * manager. Event handlers are subscribed in the constructor, dropped when the view disappears and
 * subscribed again when it appears, so events only reach this object while its view is shown.
 * Start runs the cloud availability update once, which syncs the badge and may start the startup
 * manager. Nudging and accessory events switch tabs, and a cloud registration reaching Ready sends
 * instrument IDs and the derived setup type to the tracker.
 */
using System.Linq;
using System.Threading.Tasks;
using Gandalf.Accessory.Pairing.Interfaces;
using Gandalf.Classes;
using Gandalf.Enums;
using Gandalf.EntryFlow;
using Gandalf.Managers;
using Gandalf.Nudging;
using Gandalf.StateMachine;
using Gandalf.ViewModels.Common.Reconnect;
using CyveZo.App.Cloud;
using CyveZo.App.Model;
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.Gandalf.Extensions;
using CyveZo.XPlatform.Helpers;
using CyveZo.XPlatform.RemoteCommunication.Domain;
using CyveZo.App.Common.Logging;
using Tracking.Gandalf.Enums;
using Gandalf.ViewModels.Personal;
using Persistence;
using System.Collections.Specialized;
using Gandalf.ROS.Common;
using Gandalf.Managers.StartupManager.Rules;
using static MvvmCross.Mvx;

namespace Gandalf.ViewModels
{
    /// <summary>
    /// State-machine view model behind the main tab view; tab changes go out through
    /// SelectedTabChanged and the tracker.
    /// </summary>
    public class MainViewModel : StateMachineViewModel
    {
        protected static readonly ILogger Logger = LogProvider.LogManager.GetLogger<MainViewModel>();

        private readonly IHearingModel _hearingModel;
        private readonly IBadgeManager _badgeManager;
        private readonly ICloudManager _cloudManager;
        private readonly INudgingManager _nudgingManager;
        private readonly ITracker _tracker;
        private readonly IEntryFlowManager _entryFlowManager;
        private readonly IStartupManager _startupManager;
        private readonly IAccessoryPairingManager _accessoryPairingManager;
        private readonly ILocalNotification _localNotification;
        private readonly IPersistenceManager _persistenceManager;
        private bool isDisposed = false;

        public MainViewModel(
            IHearingModel hearingModel,
            IBadgeManager badgeManager,
            ICloudManager cloudManager,
            INudgingManager nudgingManager,
            ITracker tracker,
            IEntryFlowManager entryFlowManager,
            IStartupManager startupManager,
            IAccessoryPairingManager accessoryPairingManager,
            ILocalNotification localNotification,
            IPersistenceManager persistenceManager)
        {
            _hearingModel = hearingModel ?? throw new System.ArgumentNullException("hearingModel");
            _badgeManager = badgeManager ?? throw new System.ArgumentNullException("badgeManager");
            _cloudManager = cloudManager ?? throw new System.ArgumentNullException("cloudManager");
            _nudgingManager = nudgingManager ?? throw new System.ArgumentNullException("nudgingManager");
            _tracker = tracker ?? throw new System.ArgumentNullException("tracker");
            _entryFlowManager = entryFlowManager ?? throw new System.ArgumentNullException("entryFlowManager");
            _startupManager = startupManager ?? throw new System.ArgumentNullException("startupManager");
            _accessoryPairingManager = accessoryPairingManager ?? throw new System.ArgumentNullException("accessoryPairingManager");
            _localNotification = localNotification ?? throw new System.ArgumentNullException("localNotification");
            _persistenceManager = persistenceManager;

            // Home, Connectivity and Personal get a back-reference to this instance so they can
            // reach the shared tab state; More and the reconnect timer view model are built
            // without one.
            Home = IoCProvider.IoCConstruct<HomeViewModel>();
            Home.MainViewModel = this;
            Connectivity = IoCProvider.IoCConstruct<ConnectivityViewModel>();
            Connectivity.MainViewModel = this;
            Personal = IoCProvider.IoCConstruct<PersonalViewModel>();
            Personal.MainViewModel = this;
            More = IoCProvider.IoCConstruct<MoreViewModel>();
            ReconnectViewModel = IoCProvider.IoCConstruct<ReconnectTimerViewModel>();
            // The badge is computed before any handler is attached, so the first value comes from
            // the current total rather than from a change event.
            UpdateMyBrandNameBadge();
            AttachEventHandlers();
        }

        public HomeViewModel Home { get; private set; }
        public ConnectivityViewModel Connectivity { get; private set; }
        public PersonalViewModel Personal { get; private set; }
        public MoreViewModel More { get; private set; }

        /// <summary>
        /// Raised with the new index only when SelectedIndex actually changes.
        /// </summary>
        public event System.EventHandler<int> SelectedTabChanged;

        public ReconnectTimerViewModel ReconnectViewModel { get; private set; }

        public override void ViewAppearing()
        {
            base.ViewAppearing();
            // Handlers are also attached in the constructor; since DetachEventHandlers runs on
            // every ViewDisappeared, this reattaches them. Detaching first keeps exactly one
            // subscription per handler when the view appears before it has ever disappeared; the
            // badge then catches up with changes made while the view was hidden.
            DetachEventHandlers();
            AttachEventHandlers();
            UpdateMyBrandNameBadge();
            // Connectivity is brought up to date first, then its own handlers are attached;
            // ViewDisappeared detaches them again, mirroring this view's own handlers.
            Connectivity.AnalyzeConnectivity();
            Connectivity.EvaluateHomeDisableState();
            Connectivity.AttachEventHandlers();
        }

        public override void ViewDisappeared()
        {
            base.ViewDisappeared();
            // Stops all six subscriptions so events raised while the view is hidden are not
            // handled; ViewAppearing recomputes the badge to catch up.
            DetachEventHandlers();
            Connectivity.DetachEventHandlers();
        }

        /// <summary>
        /// Each subscription here must have a matching removal in DetachEventHandlers, or repeated
        /// appear/disappear cycles would stack duplicate handlers.
        /// </summary>
        private void AttachEventHandlers()
        {
            _badgeManager.TotalChanged += BadgeManagerTotalChanged;
            _cloudManager.Consent.CloudAvailabilityChanged += CloudAvailabilityChangedHandler;
            _nudgingManager.NudgingDoneChanged += NudgingManager_NudgingDoneChanged;
            _hearingModel.HearingSystemChanged += HearingModel_HearingSystemChanged;
            _accessoryPairingManager.FlowNavigationEvents.AccessoryAdded += AccessoryPairingManager_AccessoryAdded;
            // RegisterOnCloudRegistrationChanged removes itself once Ready is seen, but this line
            // adds it back each time the view appears, so a later Ready event is handled again.
            _cloudManager.Register.CloudRegistrationChanged += RegisterOnCloudRegistrationChanged;
        }

        private void DetachEventHandlers()
        {
            _badgeManager.TotalChanged -= BadgeManagerTotalChanged;
            _cloudManager.Consent.CloudAvailabilityChanged -= CloudAvailabilityChangedHandler;
            _nudgingManager.NudgingDoneChanged -= NudgingManager_NudgingDoneChanged;
            _hearingModel.HearingSystemChanged -= HearingModel_HearingSystemChanged;
            _accessoryPairingManager.FlowNavigationEvents.AccessoryAdded -= AccessoryPairingManager_AccessoryAdded;
            _cloudManager.Register.CloudRegistrationChanged -= RegisterOnCloudRegistrationChanged;
        }

        /// <summary>
        /// Removing before adding keeps exactly one subscription per instrument even if this runs
        /// several times over the same instruments.
        /// </summary>
        void AttachStreamSources()
        {
            foreach (IHearingInstrument instrument in _hearingModel.LiveHearingSystem.Instruments)
            {
                instrument.StreamSources.CollectionChanged -= StreamSources_CollectionChanged;
                instrument.StreamSources.CollectionChanged += StreamSources_CollectionChanged;
            }
        }

        /// <summary>
        /// Only logs the current counts; a side whose state is Disposed is counted as 0 instead of
        /// reading its StreamSources.
        /// </summary>
        private void StreamSources_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            int leftCount = _hearingModel.LiveHearingSystem.Left.State != HearingInstrumentState.Disposed ?
                _hearingModel.LiveHearingSystem.Left.StreamSources.Count : 0;

            int rightCount = _hearingModel.LiveHearingSystem.Right.State != HearingInstrumentState.Disposed ?
                _hearingModel.LiveHearingSystem.Right.StreamSources.Count : 0;

            Logger.Trace("StreamSources changed, Left count: {0}, Right count: {1}", leftCount, rightCount);
        }

        private void RegisterOnCloudRegistrationChanged(object sender, CloudRegistrationChangedEventArgs e)
        {
            // Other registration states are ignored; on Ready the handler unsubscribes before
            // reporting, so that subscription reports once.
            if (e.State == CloudManagerRegistrationState.Ready)
            {
                _cloudManager.Register.CloudRegistrationChanged -= RegisterOnCloudRegistrationChanged;

                // "n/a" is kept when the side is missing, not in use, or has no HIID; otherwise
                // the HIID bytes are sent as Base64.
                string leftHiId = "n/a";
                var leftHearingInstrument = _hearingModel.CurrentHearingSystem.Left;

                if (leftHearingInstrument != null && leftHearingInstrument.InUse)
                {
                    if (leftHearingInstrument.Info.HIID != null)
                        leftHiId = ConversionHelpers.GetBase64StringFromBytes(leftHearingInstrument.Info.HIID);
                }

                string rightHiId = "n/a";
                var rightHearingInstrument = _hearingModel.CurrentHearingSystem.Right;

                if (rightHearingInstrument != null && rightHearingInstrument.InUse)
                {
                    if (rightHearingInstrument.Info.HIID != null)
                        rightHiId = ConversionHelpers.GetBase64StringFromBytes(rightHearingInstrument.Info.HIID);
                }
                
                // Both IDs and the setup type are reported in a single tracking event.
                _tracker.InstrumentsEvent().CloudRegistrationDone(leftHiId, rightHiId,
                    GetCurrentSystemHearingInstrumentSetupType());
            }
        }

        /// <summary>
        /// Picks the tracking setup type by checking in order: binaural, bimodal, persisted
        /// locked-in side, monaural, else Unknown; the first match wins.
        /// </summary>
        private Tracking.Gandalf.Enums.HearingInstrumentSetupType GetCurrentSystemHearingInstrumentSetupType()
        {
            bool isLeftInUse = _hearingModel.CurrentHearingSystem.Left.InUse;
            bool isRightInUse = _hearingModel.CurrentHearingSystem.Right.InUse;

            // Counts sides in use, 0 to 2; the binaural and bimodal checks below need both sides.
            int hiCount = (isLeftInUse ? 1 : 0) + (isRightInUse ? 1 : 0);

            // Evaluate binaural streaming capability
            if (hiCount == 2)
            {
                var leftFeatures = _hearingModel.CurrentHearingSystem.Left.SupportedHIFeatures
                    .Where(x => x == SupportedFeatures.StreamingBinaural || x == SupportedFeatures.StreamingBinauralWithRemoteMic);
                
                var rightFeatures = _hearingModel.CurrentHearingSystem.Right.SupportedHIFeatures
                    .Where(x => x == SupportedFeatures.StreamingBinaural || x == SupportedFeatures.StreamingBinauralWithRemoteMic);

                // This is a union, so the two binaural features may come from different sides:
                // left offering only StreamingBinaural and right only
                // StreamingBinauralWithRemoteMic gives a count of 2 and returns Binaural.
                var commonFeatures = leftFeatures.Union(rightFeatures).Distinct();

                if (commonFeatures.Count() == 2)
                    return HearingInstrumentSetupType.Binaural;
            }

            // Evaluate bimodal setup
            if (hiCount == 2 && _hearingModel.CurrentHearingSystem.Configuration == HearingSystemConfiguration.Unilateral)
            {
                return HearingInstrumentSetupType.Bimodal;
            }

            // Evaluate BimodalLockedIn setup
            var bimodalLockedIn = _persistenceManager.BimodalLockedIn();
            if (bimodalLockedIn == BimodalSide.Left)
                return HearingInstrumentSetupType.BimodalLockedInLeft;
            if (bimodalLockedIn == BimodalSide.Right)
                return HearingInstrumentSetupType.BimodalLockedInRight;

            // Evaluate monaural setup
            if (_hearingModel.CurrentHearingSystem.Configuration == HearingSystemConfiguration.Monaural)
            {
                return HearingInstrumentSetupType.Monaural;
            }

            return HearingInstrumentSetupType.Unknown;
        }

        /// <summary>
        /// The event value is used directly as the tab index to select.
        /// </summary>
        private void NudgingManager_NudgingDoneChanged(object sender, int e)
        {
            SetSelectedTabIndex(e);
        }

        /// <summary>
        /// Any added accessory moves the selection to tab 0.
        /// </summary>
        private void AccessoryPairingManager_AccessoryAdded(object sender, System.EventArgs e)
        {
            SetSelectedTabIndex(0);
        }

        private void SetSelectedTabIndex(int tab)
        {
            SelectedIndex = tab;
        }

        /// <summary>
        /// Calls the availability handler directly so the badge and startup rule are evaluated once
        /// without waiting for a change event; the async update is not awaited, so Start returns
        /// before the sync completes.
        /// </summary>
        public override void Start()
        {
            CloudAvailabilityChangedHandler(_cloudManager, System.EventArgs.Empty);
        }

        public override void Cleanup()
        {
        }

        public override void TearDown()
        {
        }

        void BadgeManagerTotalChanged(object sender, System.EventArgs e)
        {
            UpdateMyBrandNameBadge();
        }

        void CloudAvailabilityChangedHandler(object sender, System.EventArgs e)
        {
            UpdateCloudAvailability();
        }

        /// <summary>
        /// Any hearing system change restarts the startup manager's evaluation.
        /// </summary>
        void HearingModel_HearingSystemChanged(object sender, HearingSystemChangedEventArgs e)
        {
            _startupManager.Start();
        }
        int _selectedIndex;
        public int SelectedIndex
        {
            get
            {
                return _selectedIndex;
            }
            set
            {
                // SetProperty returns true only on a real change, so setting the current index
                // again raises no SelectedTabChanged and records no navigation.
                if (SetProperty(ref _selectedIndex, value))
                {
                    SelectedTabChanged?.Invoke(this, SelectedIndex);
                    _tracker.NavigationEvent().NavigatedTo(SelectedIndex);
                }
            }
        }

        int? _myBrandNameBadge;
        public int? MyBrandNameBadge
        {
            get
            {
                return _myBrandNameBadge;
            }
            set
            {
                SetProperty(ref _myBrandNameBadge, value);
            }
        }

        void UpdateMyBrandNameBadge()
        {
            var badge = _badgeManager.GetMyBrandNameTotal();
            // Totals of zero or below become null instead of a count: a total of 3 gives 3, a
            // total of 0 gives null.
            MyBrandNameBadge = badge > 0 ? badge : (int?)null;
        }

        /// <summary>
        /// Sets the badge from cloud state: with ROS available it refreshes the cached RSR count,
        /// resyncs and reads the total; without it, it resyncs only if a positive badge is shown,
        /// so a stale count can fall.
        /// </summary>
        async Task UpdateCloudAvailability()
        {
            var value = 0;

            if (_cloudManager.Consent.CloudAvailability.IsRosAvailable == true)
            {
                await ROSCacheHelper.SynchronizeRsrCount();
                _badgeManager.SyncMyBrandNameTotal();
                value = _badgeManager.GetMyBrandNameTotal();
            }
            else if (MyBrandNameBadge > 0)
            {
                _badgeManager.SyncMyBrandNameTotal();
                value = _badgeManager.GetMyBrandNameTotal();
            }

            // Same zero-to-null rule as UpdateMyBrandNameBadge.
            MyBrandNameBadge = value > 0 ? value : (int?)null;

            // After each badge update the startup manager is resolved from the IoC container and
            // started only when the LiveAssistancePermissionRule matches.
            var startupManager = IoCProvider.GetSingleton<IStartupManager>();
            if (await startupManager.GetRule<LiveAssistancePermissionRule>().IsMatchAsync())
                startupManager.Start();
        }

        /// <summary>
        /// The navigation parameter is ignored.
        /// </summary>
        public override void Prepare(string parameter)
        {
        }
    }
}
