/*
 * Drives the audio-streams screen: it turns the hearing instruments' stream sources into streamer
 * bars, keeps one of them as the main bar in step with the instruments' current stream slot, and
 * runs Auracast broadcast search and streaming with its password prompts and error dialogs. Events
 * from the instruments, the accessory scan manager and the Auracast manager all lead into
 * UpdateStreamersListState or SetMainStreamerFromCurrentStreamSourceSlotIndex, and these end in
 * SwitchMainStreamer, which changes MainStreamer and StreamerList on the main thread.
 * MainStreamer, StreamerList, _previousMainStreamer and IsAuracastSearching are shared by every
 * path. During a phone call or other mixed-in audio, placeholder bars take the main position and
 * the earlier bar is restored afterwards. Subscriptions are made in the constructor and in
 * ViewAppearing and released in ViewDisappeared. Demo-mode subscriptions are released only in
 * Dispose.
 */
using CyveZo.App.Accessory.Device;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Microsoft.Maui.ApplicationModel;
using CyveZo.App.Accessory.Extensions;
using CyveZo.App.Accessory.Scanning;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;
using CyveZo.App.HI.GN;
using CyveZo.App.Accessory.Enums;
using CyveZo.App.Model.Accessories;
using CyveZo.App.Model.Auracast.Enums;
using CyveZo.App.Model.Auracast.DataModels;
using CyveZo.App.Model.Auracast.EventArgs;
using CyveZo.App.Model.Auracast.Manager;
using CyveZo.App.Model.Extensions.PropertyChangedSubscription;
using MvvmCross.Navigation;
using MvvmCross.Navigation.EventArguments;
using MvvmCross.Plugin.Messenger;
using CyveZo.App.Common.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Gandalf.Auracast;
using Gandalf.Classes;
using Gandalf.Extensions;
using Gandalf.Accessory.Dialogs;
using Gandalf.Accessory.Demo;
using Gandalf.ViewModels.Common;
using Gandalf.Managers;

namespace Gandalf.ViewModels.Home.AudioStreamOverAir
{
    /// <summary>
    /// Dispose unhooks only the demo-manager events. The instrument, scan and Auracast
    /// subscriptions are released by ViewDisappeared through DetachServices.
    /// </summary>
    public class AudioStreamsViewModel : MvxViewModel, IDisposable
    {
        // Fields

        private readonly ICallManager _callManager;
        private readonly IMvxNavigationService _navigationService;
        private LabelViewModel _headerLeftLabel;
        private LabelViewModel _headerRightLabel;
        private StreamerBarViewModel _mainStreamer;
        /// <summary>
        /// Open state of the streamer list. SetStreamerListState writes it, and the header labels
        /// are recomputed from it.
        /// </summary>
        private bool _streamerListOpen;
        private bool _isAuracastSearching;
        private bool _isAuracastSupported;
        private bool _auracastManagerInitialized;
        /// <summary>
        /// Every bar except the main one. UpdateAndSortStreamerList rebuilds it in ascending
        /// SlotIndex order, while Auracast search results are inserted at index 0.
        /// </summary>
        private MvxObservableCollection<StreamerBarViewModel> _streamerList = new();
        /// <summary>
        /// In demo mode, GetScannedAndAvailableBondedStreamSources reads this list instead of the
        /// scan manager's found devices. OnDemoDeviceMagicPaired adds to it.
        /// </summary>
        private List<AccessoryScanItem> _demoScanResults = new();
        /// <summary>
        /// Clicks that arrive within this many milliseconds of the last accepted click are dropped.
        /// Example: clicks at 0 ms and 1200 ms are handled, but a click at 600 ms is ignored,
        /// because _lastClickTime changes only on accepted clicks.
        /// </summary>
        private const double _streamerClickedTimeDelayInMs = 1000;
        private DateTime _lastClickTime = DateTime.MinValue;
        /// <summary>
        /// Counts scan retries after a StateMixedIn status. A Started status resets it to zero, and
        /// it is compared with MaxFailedScanAttempts before each retry.
        /// </summary>
        private int _failedScanAttempts;
        private const int MaxFailedScanAttempts = 1;
        /// <summary>
        /// Bounds how often SetMainStreamerFromCurrentStreamSourceSlotIndex asks for a list rebuild
        /// when the instruments' slot has no listed bar. The counter in _triesToGetExistingStreamer
        /// goes back to zero on success or when the limit is reached.
        /// </summary>
        private const int MaxTriesToGetExistingStreamer = 3;

        /// <summary>
        /// The delegates are kept in fields so that DetachServices can remove the exact instances
        /// AttachServices added. A new lambda passed to -= would not match, and the handler would
        /// stay attached.
        /// </summary>
        private readonly ProgramCategoriesUpdated _leftHiOnProgramCategoriesUpdated;
        private readonly ProgramCategoriesUpdated _rightHiOnProgramCategoriesUpdated;
        private readonly IHearingModel _hearingModel;
        private readonly IAccessoryScanManager _accessoryScanManager;
        private readonly IDemoAccessoryManager _demoAccessoryManager;
        private readonly IAuracastManager _auracastManager;
        private readonly IAuracastIntroductoryManager _auracastIntroductoryManager;
        private readonly Persistence.IPersistenceManager _persistenceManager;
        /// <summary>
        /// Disposing this handle ends all four property-change subscriptions on the left
        /// instrument. It is recreated on every AttachServices call.
        /// </summary>
        private IDisposable _leftHiSubscription;
        private IDisposable _rightHiSubscription;
        protected static readonly ILogger Logger = LogProvider.LogManager.GetLogger<AudioStreamsViewModel>();
        /// <summary>
        /// Pause used around instrument commands: before a non-Started scan status is handled,
        /// before a scan retry and after the stop-streaming command in StartAuracastScan.
        /// </summary>
        private static readonly TimeSpan HiCommandDelay = TimeSpan.FromMilliseconds(200);
        /// <summary>
        /// Used in UpdatePlayStatus. After the loading state is cleared, it waits this long before
        /// showing the playing state.
        /// </summary>
        private static readonly TimeSpan ShowStreamingIconDelay = TimeSpan.FromMilliseconds(200);
        /// <summary>
        /// Of the scan failure codes, only these lead to an error dialog.
        /// ShowAuracastScanErrorDialog returns early for every other code.
        /// </summary>
        private static readonly List<ScanningStatusCodes> ShowAuracastScanErrorCodes = new() { ScanningStatusCodes.LowBattery };
        /// <summary>
        /// Stream status codes that produce a dialog. AuracastManager_OnStreamStatusChanged passes
        /// every other code to ShowAuracastStreamErrorDialog too, which then returns without
        /// showing anything.
        /// </summary>
        private static readonly List<StreamStatusCodes> ShowAuracastStreamErrorCodes = new()
        {
            StreamStatusCodes.CommandFailed,
            StreamStatusCodes.StreamingSourceNotFound,
            StreamStatusCodes.InvalidBroadcastCode,
            StreamStatusCodes.SuspendedByHigherPriority
        };
        /// <summary>
        /// Set just before an error dialog or password popup is opened, and cleared by
        /// NavigationService_OnAfterClose when any view model closes. While it is set, further
        /// error dialogs are skipped, so dialogs do not pile up.
        /// </summary>
        private bool _isErrorDialogShowing;
        private ActivityIndicatorViewModel _activityIndicator;
        /// <summary>
        /// The three placeholders are created once in the constructor and are recognised everywhere
        /// by reference, not by content. All of them carry SlotIndex -1.
        /// </summary>
        private readonly StreamerBarViewModel _auracastPlaceholder;
        private readonly StreamerBarViewModel _inCallPlaceholder;
        private readonly StreamerBarViewModel _streamingAudioPlaceholder;
        /// <summary>
        /// The bar to put back in the main position once a placeholder leaves it. It starts as the
        /// Auracast placeholder. ActivatePlaceholder and ShowNoStreamingPlaceholder set it, and the
        /// restore paths swap it with the placeholder.
        /// </summary>
        private StreamerBarViewModel _previousMainStreamer;
        private bool _showAuracastIntroductory;
        /// <summary>
        /// Slot number shared by every Auracast bar. Paired accessory bars have higher slots, and
        /// StreamerListContainPairedDevice and OnStreamerClicked rely on that.
        /// </summary>
        private const int AuracastSlotIndex = 6;
        /// <summary>
        /// Every placeholder bar has this slot. It is below every real slot, so placeholders sort
        /// first.
        /// </summary>
        private const int PlaceholderSlotIndex = -1;
        private readonly IAuracastPasswordCache _auracastPasswordCache;
        /// <summary>
        /// Guards UpdatePlayStatus against running twice across its awaited delay.
        /// OnStreamerClicked also sets it around the scan resubscription, so any UpdatePlayStatus
        /// that starts in that window returns at once.
        /// </summary>
        private bool _updatingPlayStatus;
        private int _triesToGetExistingStreamer;

        // Properties

        public LabelViewModel HeaderLeftLabel
        {
            get => _headerLeftLabel;
            set => SetProperty(ref _headerLeftLabel, value);
        }

        public LabelViewModel HeaderRightLabel
        {
            get => _headerRightLabel;
            set => SetProperty(ref _headerRightLabel, value);
        }

        public StreamerBarViewModel MainStreamer
        {
            get => _mainStreamer;
            set => SetProperty(ref _mainStreamer, value);
        }

        public bool StreamerListOpen
        {
            get => _streamerListOpen;
            set => SetProperty(ref _streamerListOpen, value);
        }

        public bool IsAuracastSearching
        {
            get => _isAuracastSearching;
            set => SetProperty(ref _isAuracastSearching, value);
        }

        public bool IsAuracastSupported
        {
            get => _isAuracastSupported;
            set => SetProperty(ref _isAuracastSupported, value);
        }

        public MvxObservableCollection<StreamerBarViewModel> StreamerList
        {
            get => _streamerList;
            set => SetProperty(ref _streamerList, value);
        }

        /// <summary>
        /// ShowMainBar reads this flag, so changing it must also notify bindings of ShowMainBar.
        /// </summary>
        public bool ShowAuracastIntroductory
        {
            get => _showAuracastIntroductory;
            set
            {
                SetProperty(ref _showAuracastIntroductory, value);
                RaisePropertyChanged(nameof(ShowMainBar));
            }
        }

        private bool HearingSystemAvailable
        {
            // True when some connected instrument is out of its charger (not charging); every
            // click and main-bar sync is gated on it.
            get => _hearingModel.CurrentHearingSystem.GetConnectedHearingInstruments().Any(hi => hi.BatteryChargingState == HIBatteryChargingState.HearingInstrumentBatteryCharging && !hi.InCharger);
        }

        private bool StreamerListContainsPlaceholder
        {
            // True while an in-call, streaming-audio or no-streaming placeholder has been put into
            // the list temporarily during a swap.
            get => StreamerList.Any(s => s.SlotIndex == PlaceholderSlotIndex);
        }

        private bool StreamerListContainsAuracast
        {
            get => StreamerList.Any(s => s.SlotIndex == AuracastSlotIndex);
        }

        private bool MainStreamerIsPlaceholder
        {
            get => MainStreamer?.SlotIndex == PlaceholderSlotIndex;
        }

        private bool MainStreamerIsAuracastPlaceholder
        {
            // Adds reference equality with the Auracast placeholder, because the other
            // placeholders share the same slot -1.
            get => MainStreamerIsPlaceholder && MainStreamer == _auracastPlaceholder;
        }

        public int StreamerCount
        {
            // Counts the main bar plus the listed bars, but reports zero whenever the main bar is
            // missing or is a placeholder, even if the list holds items. Example: a real main bar
            // and two listed bars give 3. A placeholder main bar with two listed bars gives 0.
            get
            {
                if (MainStreamer == null || MainStreamerIsPlaceholder)
                {
                    return 0;
                }

                return 1 + StreamerList.Count;
            }
        }

        private bool StreamerListContainPairedDevice
        {
            // True when the list holds any bar above the Auracast slot, which means a paired
            // accessory. SetStreamerListState passes this to the label update.
            get => StreamerList.Any(s => s.SlotIndex > AuracastSlotIndex);
        }

        /// <summary>
        /// State for the main bar which is the position closest to the BottomMenu.
        /// </summary>
        public bool ShowMainBar
        {
            // Without Auracast, the bar depends only on a real main streamer existing. With
            // Auracast, it also stays hidden while the main bar is the Auracast placeholder,
            // unless the introductory view is requested.
            get
            {
                // Not supporting Auracast
                if (!IsAuracastSupported)
                {
                    return StreamerCount > 0;
                }

                if (MainStreamer != null && (ShowAuracastIntroductory || !MainStreamerIsAuracastPlaceholder))
                {
                    return StreamerCount >= 0;
                }

                return false;
            }
        }

        public bool ShowHeaderBar
        {
            // Without Auracast, the header appears only when there is at least one listed bar
            // besides the main bar (count of 2 or more). With Auracast, it appears during a
            // search, or whenever a real main bar exists.
            get
            {
                // Not supporting Auracast
                if (!IsAuracastSupported)
                {
                    return StreamerCount > 1;
                }

                // Supporting Auracast
                return IsAuracastSearching || (!MainStreamerIsPlaceholder && StreamerCount > 0);
            }
        }

        public IMvxCommand HeaderBarLeftCommand { get; }
        public IMvxCommand HeaderBarRightCommand { get; }

        // HI Stream status

        private bool IsStreaming => _hearingModel.CurrentHearingSystem.Instruments
            .Any(x => x.State == HearingInstrumentState.Streaming
                      && x.StreamStatusType is StreamStatusType.Stream or StreamStatusType.MixIn);

        /// <summary>
        /// Narrower than IsStreaming: only the MixIn status type on the Auracast slot counts.
        /// GetActiveAuracastStreaming uses it to decide whether to ask the manager for the active
        /// broadcast.
        /// </summary>
        private bool IsAuracastStreaming => _hearingModel.CurrentHearingSystem.Instruments
            .Any(x => x.State == HearingInstrumentState.Streaming
                      && x.StreamStatusType == StreamStatusType.MixIn
                      && x.CurrentStreamSourceSlotIndex == AuracastSlotIndex);

        public ActivityIndicatorViewModel ActivityIndicator
        {
            get => _activityIndicator;
            private set => SetProperty(ref _activityIndicator, value);
        }

        /// <summary>
        /// Looks up by the source's program slot, so a rebuilt source object still finds the
        /// existing bar for the same slot.
        /// </summary>
        private StreamerBarViewModel GetStreamer(IStreamSource streamSource)
        {
            return GetStreamer(streamSource.ProgramSlot);
        }

        private StreamerBarViewModel GetStreamer(int slot)
        {
            // Searches only StreamerList and never MainStreamer. It returns null when the slot is
            // not listed, and SetMainStreamerFromCurrentStreamSourceSlotIndex treats that case
            // specially.
            return StreamerList.FirstOrDefault(x => x.SlotIndex == slot);
        }

        private static StreamSource GetStreamSource(IEnumerable<StreamSource> sources, int? slot)
        {
            // Returns the first source with the given program slot, or null. UpdateMainStreamer
            // passes the main bar's slot here to check that the main bar still matches an
            // available source.
            return sources.FirstOrDefault(o => o.ProgramSlot == slot);
        }

        private static AccessoryScanItem GetScannedItem(List<AccessoryScanItem> scannedItems, StreamSource streamSource)
        {
            // Matches a source to a scan result by comparing the advertised serial with the bonded
            // serial byte by byte. Results without an advertisement or serial are skipped, and if
            // nothing matches the result is null.
            return scannedItems.FirstOrDefault(o => o.AdvertisementPackage?.Serialnumber != null && o.AdvertisementPackage.Serialnumber.SequenceEqual(streamSource.BondedSerialNumber));
        }

        /// <summary>
        /// Treats a broadcast as already shown when the encryption flag matches and the first 12
        /// bytes of the BLE data agree. The hearing system configuration decides which sides must
        /// agree: mono-left needs only the left side, mono-right only the right, and any other
        /// configuration needs both.
        /// </summary>
        private bool AuracastIsInStreamer(AuracastStream auracastStream, StreamerBarViewModel streamer)
        {
            if (streamer?.AuracastStream == null)
            {
                return false;
            }

            if (streamer.AuracastStream.IsEncrypted != auracastStream.IsEncrypted)
            {
                return false;
            }

            var leftIsEqual = streamer.AuracastStream.Left?.BleData != null && RequestBleDataIsEqual(streamer.AuracastStream.Left.BleData, auracastStream.Left.BleData);
            var rightIsEqual = streamer.AuracastStream.Right?.BleData != null && RequestBleDataIsEqual(streamer.AuracastStream.Right.BleData, auracastStream.Right.BleData);

            return _hearingModel.CurrentHearingSystem.Configuration switch
            {
                HearingSystemConfiguration.MonoLeft => leftIsEqual,
                HearingSystemConfiguration.MonoRight => rightIsEqual,
                _ => leftIsEqual && rightIsEqual
            };
        }

        /// <summary>
        /// Only the first 12 bytes take part, so data that differs later still counts as equal.
        /// Both arrays need at least 12 bytes, or AsSpan throws ArgumentOutOfRangeException.
        /// </summary>
        private bool RequestBleDataIsEqual(byte[] requestData1, byte[] requestData2)
        {
            var data1 = requestData1.AsSpan(0, 12).ToArray();
            var data2 = requestData2.AsSpan(0, 12).ToArray();
            return data1.SequenceEqual(data2);
        }

        private bool MainStreamerIsMatchingCurrentStreamSourceSlotIndex()
        {
            // Uses the instrument with the best available state as the reference for both sides.
            var currentStreamSourceSlotIndex = _hearingModel.CurrentHearingSystem.GetHearingInstrumentWithBestAvailableState().CurrentStreamSourceSlotIndex;
            return currentStreamSourceSlotIndex == MainStreamer?.SlotIndex;
        }

        /// <summary>
        /// Order matters here. The placeholders and IsAuracastSupported must exist before ResetAll
        /// reads them. Demo handlers are attached before InitDemoDevices so that the demo events
        /// raised during initialisation reach them. The final UpdateStreamersListState fills the
        /// list the first time.
        /// </summary>
        public AudioStreamsViewModel(IMvxNavigationService navigationService,
            IHearingModel hearingModel,
            IAccessoryScanManager accessoryScanManager,
            IDemoAccessoryManager demoAccessoryManager,
            IAuracastManager auracastManager,
            ICallManager callManager,
            IAuracastIntroductoryManager auracastIntroductoryManager,
            Persistence.IPersistenceManager persistenceManager,
            IAuracastPasswordCache auracastPasswordCache)
        {
            // A missing dependency fails at construction with ArgumentNullException instead of
            // later inside an event handler.
            _auracastPasswordCache = auracastPasswordCache ?? throw new ArgumentNullException(nameof(auracastPasswordCache));
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
            _callManager = callManager ?? throw new ArgumentNullException(nameof(callManager));
            _hearingModel = hearingModel ?? throw new ArgumentNullException(nameof(hearingModel));
            _accessoryScanManager = accessoryScanManager ?? throw new ArgumentNullException(nameof(accessoryScanManager));
            _demoAccessoryManager = demoAccessoryManager ?? throw new ArgumentNullException(nameof(demoAccessoryManager));
            _auracastManager = auracastManager ?? throw new ArgumentNullException(nameof(auracastManager));
            _auracastIntroductoryManager = auracastIntroductoryManager ?? throw new ArgumentNullException(nameof(auracastIntroductoryManager));
            _persistenceManager = persistenceManager ?? throw new ArgumentNullException(nameof(persistenceManager));

            HeaderLeftLabel = new LabelViewModel { FontStyle = SharedThemeManager.LightTheme.FontStyles.AudioStreamsHeaderTitleLeft };
            HeaderRightLabel = new LabelViewModel
            {
                FontStyle = SharedThemeManager
                    .LightTheme.FontStyles.AudioStreamsHeaderTitleRight
            };

            // The commands wrap the async handlers, so the header bar buttons can await a scan or
            // a list toggle.
            HeaderBarLeftCommand = new MvxAsyncCommand(async () => await HeaderBarLeftClicked());
            HeaderBarRightCommand = new MvxAsyncCommand(async () => await HeaderBarRightClicked());

            // Each side gets its own delegate, so one shared handler knows which instrument raised
            // the event.
            _leftHiOnProgramCategoriesUpdated = () => HearingInstrument_ProgramCategoriesUpdated(HearingInstrumentSide.Left);
            _rightHiOnProgramCategoriesUpdated = () => HearingInstrument_ProgramCategoriesUpdated(HearingInstrumentSide.Right);

            // Only the Auracast placeholder is clickable. Its click goes through
            // OnStreamerClicked, which starts a scan for it.
            _auracastPlaceholder = AudioStreamsUxHelper.CreateAuracastPlaceholder(OnStreamerClicked);
            _inCallPlaceholder = AudioStreamsUxHelper.CreatePhoneCallPlaceholder();
            _streamingAudioPlaceholder = AudioStreamsUxHelper.CreateStreamingAudioPlaceholder();
            // Starting with the Auracast placeholder means the first restore after an in-call or
            // streaming placeholder brings back the Auracast placeholder when no real bar was
            // shown before.
            _previousMainStreamer = _auracastPlaceholder;

            // Auracast counts as supported only when both instruments report the feature, and this
            // value decides between the two layouts in ShowMainBar, ShowHeaderBar and
            // GetOccupiedSpace.
            IsAuracastSupported = _hearingModel.CurrentHearingSystem.IsFeatureSupportedByBothInstruments(SupportedFeatures.Auracast);
            Logger.Info("Auracast is supported: {0}", IsAuracastSupported);

            if (!DemoModeHelper.IsInDemoMode && IsAuracastSupported)
            {
                // Initialisation is started without waiting. GetActiveAuracastStreaming and
                // StartAuracastScan call InitializeAuracastManager again, and that returns the
                // stored result once it has succeeded.
                InitializeAuracastManager().FireAndForgetSafeAsync();
            }

            // ResetAll only posts its work to the main-thread dispatcher, so the reset may land
            // after later constructor steps.
            ResetAll();

            if (DemoModeHelper.IsInDemoMode)
            {
                AttachDemoModeServices();
            }

            AttachServices();

            if (DemoModeHelper.IsInDemoMode)
            {
                _demoAccessoryManager.InitDemoDevices();
            }

            // Placeholder initialisation. The empty string id and the search colour are handed
            // straight to the indicator view model.
            ActivityIndicator = new ActivityIndicatorViewModel(new StringsIds(string.Empty), AudioStreamsUxHelper.SearchProgressGreen);
            // Builds the first list from the currently available and scanned stream sources. The
            // same call is made again from ViewAppearing.
            UpdateStreamersListState();
        }

        /// <summary>
        /// Returns early in three cases: Auracast is not supported, the manager cannot be
        /// initialised, or the instruments are not mixing in from the Auracast slot. Otherwise it
        /// asks the manager for the active broadcast and hands it to UpdateMainStreamer, which
        /// ignores broadcasts already shown.
        /// </summary>
        public async Task GetActiveAuracastStreaming()
        {
            Logger.Trace("GetActiveAuracastStreaming - Start");

            if (!IsAuracastSupported)
            {
                Logger.Trace("GetActiveAuracastStreaming - Auracast not supported, exiting");
                return;
            }

            // When the earlier fire-and-forget initialisation failed or has not finished, this
            // retries it before asking for the active stream.
            if (!_auracastManagerInitialized && !await InitializeAuracastManager())
            {
                Logger.Error("GetActiveAuracastStreaming - Auracast manager not initialized, exiting");
                return;
            }

            if (!IsAuracastStreaming)
            {
                Logger.Trace("GetActiveAuracastStreaming - Not Auracast streaming, exiting");
                return;
            }

            var activeAuracastStream = await _auracastManager.GetActiveStreaming();

            if (activeAuracastStream != null)
            {
                // Refresh cache with active stream
                if (activeAuracastStream.IsEncrypted && activeAuracastStream.BroadcastCode != null && activeAuracastStream.BroadcastCode.Length > 0)
                {
                    // Keyed by Bluetooth address, so a later click on the same broadcast in
                    // OnStreamerClicked can take the code from TryGetFromCache without prompting.
                    // Empty or missing codes are not stored.
                    _auracastPasswordCache.InsertOrUpdateCache(activeAuracastStream.BluetoothAddress, activeAuracastStream.BroadcastCode);
                }

                // The broadcast becomes the main bar without starting or stopping any stream,
                // because the instruments are already playing it.
                UpdateMainStreamer(activeAuracastStream);
            }

            Logger.Trace("GetActiveAuracastStreaming - End");
        }

        public void Dispose()
        {
            DetachDemoModeServices();
        }

        /// <summary>
        /// Clears every listed bar and closes the list. The main bar becomes the Auracast
        /// placeholder only when Auracast is supported and the introductory view is requested, and
        /// null otherwise.
        /// </summary>
        private void ResetAll()
        {
            // The reset is currently also used to close the "Auracast introductory view"

            IMvxMainThreadAsyncDispatcher mvxMainThreadAsyncDispatcher = Mvx.IoCProvider.Resolve<IMvxMainThreadAsyncDispatcher>();
            // The changes touch bound properties and an observable collection, so they are posted
            // to the main thread instead of running on the caller's thread.
            var setPropertyAction = new Action(() =>
            {
                StreamerList.Clear();
                MainStreamer = IsAuracastSupported && ShowAuracastIntroductory ? _auracastPlaceholder : null;
                SetStreamerListState(false, false);
            });
            mvxMainThreadAsyncDispatcher.ExecuteOnMainThreadAsync(setPropertyAction);
        }

        /// <summary>
        /// Skipped for a missing or placeholder main bar, and while another call is still in its
        /// delay. Otherwise the bar shows playing when IsStreaming is true, and the play button
        /// when it is false.
        /// </summary>
        private async Task UpdatePlayStatus()
        {
            if (MainStreamer == null || MainStreamerIsPlaceholder || _updatingPlayStatus)
            {
                return;
            }

            _updatingPlayStatus = true;

            // Coming from the loading state, the loading indicator is cleared first and the
            // playing icon is set only after ShowStreamingIconDelay, so the two states never show
            // together.
            if (MainStreamer.IsLoading)
            {
                MainStreamer.IsLoading = false;
                await Task.Delay(ShowStreamingIconDelay);
            }

            MainStreamer.IsLoading = false;
            MainStreamer.IsPlaying = IsStreaming;
            MainStreamer.IsPlayButtonVisible = !IsStreaming;

            _updatingPlayStatus = false;
        }

        /// <summary>
        /// Put on the main bar right after an Auracast start request. UpdatePlayStatus clears it
        /// when an instrument's stream status type later changes.
        /// </summary>
        private void UpdatePlayStatusWithLoadAuracastStream()
        {
            if (MainStreamer == null)
            {
                return;
            }

            MainStreamer.IsLoading = true;
            MainStreamer.IsPlaying = false;
            MainStreamer.IsPlayButtonVisible = false;
        }

        /// <summary>
        /// AttachServices detaches first, so re-attaching after the constructor's attach leaves one
        /// subscription each. Passing true makes the rebuild refresh play and placeholder state
        /// even when no sources are found.
        /// </summary>
        public override void ViewAppearing()
        {
            base.ViewAppearing();
            AttachServices();
            UpdateStreamersListState(true);
        }

        public override void ViewDisappeared()
        {
            base.ViewDisappeared();
            DetachServices();
        }

        #region events

        /// <summary>
        /// Detaching first makes the method idempotent. The constructor and every ViewAppearing
        /// call it, and double subscriptions would make every handler run twice.
        /// </summary>
        private void AttachServices()
        {
            DetachServices();

            Logger.Trace("AttachServices - Start");

            // Tried to use localMessenger.Subscribe<AfterClosePopupMessage>(OnAfterClosePopup); however, the events/attachments didn't seem stable - so going for this solution
            Mvx.IoCProvider.Resolve<IMvxNavigationService>().DidClose += NavigationService_OnAfterClose;

            // Every change in the found-devices collection rebuilds the list. StartAuracastScan
            // removes this handler so a search is not disturbed, and
            // StartListeningToAccessoryScanEvents adds it back.
            _accessoryScanManager.FoundDevices.CollectionChanged += AccessoryScanManager_FoundDevicesOnCollectionChanged;

            _auracastManager.OnAuracastStreamFound += AuracastManager_OnAuracastStreamFound;
            _auracastManager.OnScanStatusChanged += AuracastManager_OnScanStatusChanged;
            _auracastManager.OnStreamStatusChanged += AuracastManager_OnStreamStatusChanged;
            _auracastIntroductoryManager.OnAuracastIntroductoryChanged += AuracastIntroductoryManager_OnAuracastIntroductoryChanged;

            // Both instruments raise the stream-sources event, so one update can rebuild the list
            // twice. UpdateStreamersListState gives the same result when called again with
            // unchanged input.
            _hearingModel.CurrentHearingSystem.Left.AllStreamSourcesUpdated += AllStreamSourcesUpdated;
            _hearingModel.CurrentHearingSystem.Right.AllStreamSourcesUpdated += AllStreamSourcesUpdated;

            // The stored delegates are used here so that DetachServices can later remove exactly
            // these instances.
            _hearingModel.CurrentHearingSystem.Left.ProgramCategoriesUpdated += _leftHiOnProgramCategoriesUpdated;
            _hearingModel.CurrentHearingSystem.Right.ProgramCategoriesUpdated += _rightHiOnProgramCategoriesUpdated;

            // The property names select which handler runs when an instrument raises a change for
            // that property.
            var stateProperty = nameof(HearingInstrument.State);
            var currentStreamSourceSlotIndexProperty = nameof(HearingInstrument.CurrentStreamSourceSlotIndex);
            var mixInStateProperty = nameof(HearingInstrument.MixInState);
            var streamStatusTypeProperty = nameof(HearingInstrument.StreamStatusType);
            // The handle returned here ends all four subscriptions for the left side when it is
            // disposed, and DetachServices does that.
            _leftHiSubscription = _hearingModel.CurrentHearingSystem.Left.SubscribePropertyChanged(
                (stateProperty, _ => HearingInstrument_StateChanged(HearingInstrumentSide.Left)),
                (currentStreamSourceSlotIndexProperty, _ => HearingInstrument_CurrentStreamSourceSlotIndexChanged(HearingInstrumentSide.Left)),
                (mixInStateProperty, _ => HearingInstrument_MixInStateChanged(HearingInstrumentSide.Left)),
                (streamStatusTypeProperty, _ => HearingInstrument_StreamStatusTypeChanged(HearingInstrumentSide.Left))
            );

            _rightHiSubscription = _hearingModel.CurrentHearingSystem.Right.SubscribePropertyChanged(
                (stateProperty, _ => HearingInstrument_StateChanged(HearingInstrumentSide.Right)),
                (currentStreamSourceSlotIndexProperty, _ => HearingInstrument_CurrentStreamSourceSlotIndexChanged(HearingInstrumentSide.Right)),
                (mixInStateProperty, _ => HearingInstrument_MixInStateChanged(HearingInstrumentSide.Right)),
                (streamStatusTypeProperty, _ => HearingInstrument_StreamStatusTypeChanged(HearingInstrumentSide.Right))
            );

            // Only logs. It is attached to the current StreamerList instance, so a collection
            // assigned later through the StreamerList setter would not be logged.
            StreamerList.CollectionChanged += LogCollectionChanged;

            Logger.Trace("AttachServices - Finished");
        }

        private void LogCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // The cast holds because this handler is attached only to StreamerList.
            Logger.Trace("StreamerList CollectionChanged: {0}, Count: {1}", e.Action, ((MvxObservableCollection<StreamerBarViewModel>)sender).Count);
        }

        private void AllStreamSourcesUpdated(object sender, AllStreamSourcesUpdatedEventArgs e)
        {
            Logger.Trace("AllStreamSourcesUpdated");

            UpdateStreamersListState();
        }

        /// <summary>
        /// Detaches first, so a second call does not double the demo handlers.
        /// </summary>
        private void AttachDemoModeServices()
        {
            Logger.Trace("AttachDemoModeServices - Start");

            DetachDemoModeServices();

            _demoAccessoryManager.DemoDeviceMagicPaired += OnDemoDeviceMagicPaired;
            _demoAccessoryManager.DemoDevicesRemoved += OnDemoDevicesRemoved;
            _demoAccessoryManager.DemoDeviceRenamed += OnDemoDeviceRenamed;
            _demoAccessoryManager.DemoDeviceRemoved += OnDemoDeviceRemoved;

            Logger.Trace("AttachDemoModeServices - Finished");
        }

        /// <summary>
        /// The IoC container can be null when the system language changes, so the
        /// navigation-service unsubscribe is guarded. Everything else is unsubscribed without a
        /// check.
        /// </summary>
        private void DetachServices()
        {
            Logger.Trace("DetachServices - Start");

            //Check if service locator is not yet initialised - happens when changing system language
            if (Mvx.IoCProvider != null)
            {
                if (Mvx.IoCProvider.CanResolve<IMvxNavigationService>())
                {
                    // The service is resolved again here, the same way AttachServices resolves it,
                    // so the same event source is unsubscribed.
                    Mvx.IoCProvider.Resolve<IMvxNavigationService>().DidClose -= NavigationService_OnAfterClose;
                }
            }

            _accessoryScanManager.FoundDevices.CollectionChanged -= AccessoryScanManager_FoundDevicesOnCollectionChanged;
            _auracastManager.OnAuracastStreamFound -= AuracastManager_OnAuracastStreamFound;
            _auracastManager.OnScanStatusChanged -= AuracastManager_OnScanStatusChanged;
            _auracastManager.OnStreamStatusChanged -= AuracastManager_OnStreamStatusChanged;
            _auracastIntroductoryManager.OnAuracastIntroductoryChanged -= AuracastIntroductoryManager_OnAuracastIntroductoryChanged;

            _hearingModel.CurrentHearingSystem.Left.AllStreamSourcesUpdated -= AllStreamSourcesUpdated;
            _hearingModel.CurrentHearingSystem.Right.AllStreamSourcesUpdated -= AllStreamSourcesUpdated;

            _hearingModel.CurrentHearingSystem.Left.ProgramCategoriesUpdated -= _leftHiOnProgramCategoriesUpdated;
            _hearingModel.CurrentHearingSystem.Right.ProgramCategoriesUpdated -= _rightHiOnProgramCategoriesUpdated;

            // Null-conditional, because DetachServices runs at the start of the first
            // AttachServices, before any subscription exists.
            _leftHiSubscription?.Dispose();
            _rightHiSubscription?.Dispose();

            StreamerList.CollectionChanged -= LogCollectionChanged;

            Logger.Trace("DetachServices - Finished");
        }

        private void DetachDemoModeServices()
        {
            Logger.Trace("DetachDemoModeServices - Start");

            _demoAccessoryManager.DemoDeviceMagicPaired -= OnDemoDeviceMagicPaired;
            _demoAccessoryManager.DemoDevicesRemoved -= OnDemoDevicesRemoved;
            _demoAccessoryManager.DemoDeviceRenamed -= OnDemoDeviceRenamed;
            _demoAccessoryManager.DemoDeviceRemoved -= OnDemoDeviceRemoved;

            Logger.Trace("DetachDemoModeServices - Finished");
        }

        /// <summary>
        /// Any closed view model clears the error-dialog flag, not only error dialogs, so the next
        /// error can show a dialog again.
        /// </summary>
        private void NavigationService_OnAfterClose(object sender, IMvxNavigateEventArgs e)
        {
            Logger.Trace("AfterClose: {0}", e.ViewModel.GetType().Name);
            _isErrorDialogShowing = false;
        }

        /// <summary>
        /// Builds a source on the Auracast slot from the active broadcast and makes it the main bar
        /// without a forced start or a stop. Broadcasts that are missing or already shown in an
        /// instrument source, the main bar or the list are ignored.
        /// </summary>
        private void UpdateMainStreamer(AuracastStream activeAuracastStream)
        {
            if (activeAuracastStream == null || AuracastExists(activeAuracastStream))
            {
                return;
            }

            var streamSource = new StreamSource
            {
                Name = activeAuracastStream.Name,
                ProgramSlot = AuracastSlotIndex,
                AuracastStream = activeAuracastStream
            };

            CreateMainStreamerFromStreamSource(streamSource, null, false, false);
            UpdatePlayStatus().FireAndForgetSafeAsync();
        }

        private bool AuracastExists(AuracastStream foundAuracastStream)
        {
            // The instrument's source address is reduced with Truncate(6) before it is compared
            // with the broadcast address.
            var foundAuracastInHiStreamSources = _hearingModel.CurrentHearingSystem.GetConnectedHearingInstruments().Any(hi => hi.StreamSources.Any(
                ss => ss.BluetoothAddress.Truncate(6).SequenceEqual(foundAuracastStream.BluetoothAddress)));

            var foundAuracastInMainStreamer = AuracastIsInStreamer(foundAuracastStream, MainStreamer);

            // The list check also catches search results that are listed but not yet selected.
            var foundAuracastInStreamerList = StreamerList.Any(s => AuracastIsInStreamer(foundAuracastStream, s));

            return foundAuracastInHiStreamSources || foundAuracastInMainStreamer || foundAuracastInStreamerList;
        }

        /// <summary>
        /// Demo pairing feeds the same rebuild path as a real scan. The null sender and arguments
        /// are fine because the handler ignores both.
        /// </summary>
        private void OnDemoDeviceMagicPaired(object sender, IAccessoryDevice e)
        {
            Logger.Trace("OnDemoDeviceMagicPaired: {0}", e.Name);

            _demoScanResults.Add(new AccessoryScanItem
            {
                AdvertisementPackage = e.AdvertisementPackage,
            });

            AccessoryScanManager_FoundDevicesOnCollectionChanged(null, null);
        }

        /// <summary>
        /// Demo removal events only trigger a rebuild. The rebuild reads _demoScanResults as it is
        /// at that moment.
        /// </summary>
        private void OnDemoDevicesRemoved(object sender, EventArgs e)
        {
            Logger.Trace("OnDemoDevicesRemoved");

            AccessoryScanManager_FoundDevicesOnCollectionChanged(null, null);
        }

        private void OnDemoDeviceRenamed(object sender, IAccessoryDevice e)
        {
            AccessoryScanManager_FoundDevicesOnCollectionChanged(null, null);
        }

        private void OnDemoDeviceRemoved(object sender, IAccessoryDevice e)
        {
            AccessoryScanManager_FoundDevicesOnCollectionChanged(null, null);
        }

        private void HearingInstrument_ProgramCategoriesUpdated(HearingInstrumentSide side)
        {
            // The current slot is used directly as an index into ProgramCategoryArray, so it must
            // lie inside that array or the indexer throws.
            var currentStreamSourceSlotIndex = _hearingModel.CurrentHearingSystem.InstrumentForSide(side).CurrentStreamSourceSlotIndex;
            var programCategory = _hearingModel.CurrentHearingSystem.InstrumentForSide(side).ProgramCategoryArray[currentStreamSourceSlotIndex];
            Logger.Trace("HI {0} updated ProgramCategories - Program, ProgramCategory: {1}, {2}", side, currentStreamSourceSlotIndex, programCategory);

            // The category is read only for the log. The actual work is syncing the main bar with
            // the instruments' slot.
            SetMainStreamerFromCurrentStreamSourceSlotIndex();
        }

        private void HearingInstrument_StateChanged(HearingInstrumentSide side)
        {
            // A state change can mean a stream started or ended, so this looks for an active
            // broadcast, rebuilds the list and updates the streamer count.
            Logger.Trace("HI {0} changed State to {1}", side, _hearingModel.CurrentHearingSystem.InstrumentForSide(side).State);

            GetActiveAuracastStreaming().FireAndForgetSafeAsync();
            UpdateStreamersListState();
            RaisePropertyChanged(nameof(StreamerCount));
        }

        private void HearingInstrument_CurrentStreamSourceSlotIndexChanged(HearingInstrumentSide side)
        {
            var instrument = _hearingModel.CurrentHearingSystem.InstrumentForSide(side);
            var currentStreamSourceSlotIndex = instrument.CurrentStreamSourceSlotIndex;
            Logger.Trace("HI {0} changed CurrentStreamSourceIndex to {1}", side, currentStreamSourceSlotIndex);

            // The main bar is synced first. The broadcast lookup below then runs only if the sync
            // did not already put an Auracast bar on the main position.
            SetMainStreamerFromCurrentStreamSourceSlotIndex();

            // Get active auracast streaming if one HI is streaming from auracast and the other is changing
            if (currentStreamSourceSlotIndex == AuracastSlotIndex && (MainStreamer == null || MainStreamer?.SlotIndex != AuracastSlotIndex))
            {
                GetActiveAuracastStreaming().FireAndForgetSafeAsync();
            }
        }

        private void HearingInstrument_MixInStateChanged(HearingInstrumentSide side)
        {
            Logger.Trace("HI {0} changed MixInState to {1}", side, _hearingModel.CurrentHearingSystem.InstrumentForSide(side).MixInState.ToString());

            // Sync comes before the placeholder handling, so ChangeStreamingBarState sees the main
            // bar chosen for the new mix-in state.
            SetMainStreamerFromCurrentStreamSourceSlotIndex();

            // Inform UX helper that StreamingBar is in streaming mode
            ChangeStreamingBarState(_hearingModel.CurrentHearingSystem.InstrumentForSide(side));
        }

        /// <summary>
        /// An event handler, so it is async void. The only work is refreshing the play and pause
        /// icons on the main bar.
        /// </summary>
        private async void HearingInstrument_StreamStatusTypeChanged(HearingInstrumentSide side)
        {
            Logger.Trace("HI {0} changed StreamTypeProperty to {1}", side, _hearingModel.CurrentHearingSystem.InstrumentForSide(side).StreamStatusType.ToString());

            await UpdatePlayStatus();
        }

        /// <summary>
        /// Also called directly with null arguments by the demo handlers and by
        /// StartListeningToAccessoryScanEvents.
        /// </summary>
        private void AccessoryScanManager_FoundDevicesOnCollectionChanged(object sender, EventArgs e)
        {
            Logger.Trace("FoundDevicesOnCollectionChanged");
            UpdateStreamersListState();
        }

        /// <summary>
        /// Collects the sources on the calling thread and then applies them on the main thread.
        /// With sources, the steps are: battery levels, the main bar, dropping the main bar's slot
        /// from the rest, pruning and rebuilding the sorted list, play state, placeholders and
        /// labels. Without sources, the list is emptied and the main bar may be reset.
        /// </summary>
        private void UpdateStreamersListState(bool isFromViewAppearing = false)
        {
            // Don't update while performing Auracast scan (since we use the same Subscription)
            if (StreamerListContainsAuracast)
            {
                return;
            }

            var (scannedAndAvailableBondedStreamSources, scannedItems) = GetScannedAndAvailableBondedStreamSources();

            // Update UI on the main thread
            base.InvokeOnMainThread(() =>
                {
                    // The filtering is done by GetScannedAndAvailableBondedStreamSources, so an
                    // empty list here means no source is available, scanned or current.
                    if (scannedAndAvailableBondedStreamSources.Any())
                    {
                        UpdateAccessoryBatteryLevel(scannedAndAvailableBondedStreamSources, scannedItems);
                        // Runs before FilterOutMainStreamer, so a newly chosen main bar's slot is
                        // then taken out of the list sources. Without this order, the main source
                        // would appear twice, once as the main bar and once in the list.
                        UpdateMainStreamer(scannedAndAvailableBondedStreamSources, scannedItems);

                        // Changes the caller's list in place, so the two calls after it never see
                        // the main bar's slot.
                        FilterOutMainStreamer(scannedAndAvailableBondedStreamSources);
                        CleanStreamerList(scannedAndAvailableBondedStreamSources);
                        // Existing bars for surviving slots are kept and updated, and new sources
                        // get new bars. That is why pruning happens first.
                        UpdateAndSortStreamerList(scannedAndAvailableBondedStreamSources);
                        UpdatePlayStatus().FireAndForgetSafeAsync();
                        CleanPlaceholders();
                        SetStreamerListState(null, StreamerListOpen);
                    }
                    else
                    {
                        // Every source set is empty here, so every listed bar is removed,
                        // including placeholders and Auracast results.
                        CleanStreamerList(scannedAndAvailableBondedStreamSources);

                        // When the view appears, each connected instrument's mix-in state is
                        // applied again, so a call or stream that started while the view was
                        // hidden gets its placeholder.
                        if (isFromViewAppearing)
                        {
                            UpdatePlayStatus().FireAndForgetSafeAsync();
                            CleanPlaceholders();
                            SetStreamerListState(null, StreamerListOpen);

                            foreach (var hearingInstrument in _hearingModel.CurrentHearingSystem.GetConnectedHearingInstruments())
                            {
                                ChangeStreamingBarState(hearingInstrument);
                            }
                        }

                        // Reset when no MainStreamer is playing and no placeholders are shown meaning we are streaming from HI button,
                        if (MainStreamer != null &&
                            !MainStreamer.IsPlaying &&
                            MainStreamer.SlotIndex != AuracastSlotIndex &&
                            MainStreamer != _streamingAudioPlaceholder &&
                            MainStreamer != _inCallPlaceholder)
                        {
                            // ResetAll may replace the main bar with the Auracast placeholder or
                            // with null, depending on the introductory flag.
                            ResetAll();
                        }
                        else
                        {
                            // The main bar stays as it is, and only the header labels are
                            // refreshed for the current open state.
                            SetStreamerListState(null, StreamerListOpen);
                        }
                    }

                    Logger.Trace("StreamerList count: {0}, items: [{1}]",
                        StreamerList.Count,
                        string.Join(", ", StreamerList.Select(o => o.Title.Text.Text)));

                    // StreamerCount depends on both the main bar and the list, so it is raised
                    // after every rebuild.
                    RaisePropertyChanged(nameof(StreamerCount));
                }
            );
        }

        /// <summary>
        /// Placeholder bars stay in the list while the main bar is itself a placeholder, because
        /// swaps in progress still use them. Otherwise every bar with slot -1 is removed.
        /// </summary>
        private void CleanPlaceholders()
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                if (!MainStreamerIsPlaceholder)
                {
                    StreamerList.RemoveMany(model => model.SlotIndex == PlaceholderSlotIndex);
                }
            });
        }

        /// <summary>
        /// Each new broadcast becomes a bar on the Auracast slot, inserted at index 0 so results
        /// show ahead of the sorted paired bars. Broadcasts already known by address or BLE data
        /// are skipped, and the list is opened with visible labels.
        /// </summary>
        private void AuracastManager_OnAuracastStreamFound(object sender, AuracastStream foundAuracastStream)
        {
            Logger.Trace("OnAuracastStreamFound: {0}", foundAuracastStream.Name);

            if (AuracastExists(foundAuracastStream))
            {
                return;
            }

            var auracastItem = new StreamSource
            {
                Name = foundAuracastStream.Name,
                ProgramSlot = AuracastSlotIndex,
                AuracastStream = foundAuracastStream
            };

            MainThread.BeginInvokeOnMainThread(() => StreamerList.Insert(0, AudioStreamsUxHelper.CreateStreamerViewModel(auracastItem, false, OnStreamerClicked)));

            RaisePropertyChanged(nameof(StreamerCount));
            SetStreamerListState(true, true);
        }

        /// <summary>
        /// Started resets the retry counter and returns at once. Every other status first waits
        /// HiCommandDelay. Timer and app stops clean up and restore streaming. StateMixedIn stops
        /// the instruments' stream and retries the scan while the counter allows it. Any other code
        /// cleans up without restoring and may show a dialog.
        /// </summary>
        private async void AuracastManager_OnScanStatusChanged(object sender, AuracastScanStatusEventArgs args)
        {
            if (args.Code == ScanningStatusCodes.Started)
            {
                _failedScanAttempts = 0;
                return;
            }

            await Task.Delay(HiCommandDelay);

            switch (args.Code)
            {
                case ScanningStatusCodes.AppStoppedScanTimers:
                    Logger.Trace("Auracast scan stopped timeout");
                    AuracastCleanupAfterStoppedScanAndResumeStreaming(true);
                    break;
                case ScanningStatusCodes.AppStoppedScan:
                    Logger.Trace("Auracast scan stopped by app");
                    AuracastCleanupAfterStoppedScanAndResumeStreaming(true);
                    break;
                case ScanningStatusCodes.StateMixedIn:
                    {
                        Logger.Warn("Not able to start Auracast scan since the HI(s) are streaming");
                        // The scan fails because the instruments are mixing in, so their stream is
                        // stopped before the retry below.
                        await _auracastManager.StopStreaming();

                        // Once the counter has passed MaxFailedScanAttempts, the search ends
                        // without restoring the earlier main bar.
                        if (_failedScanAttempts <= MaxFailedScanAttempts)
                        {
                            _failedScanAttempts++;
                            Logger.Trace("Retry Auracast scan after stopping streaming (attempt {0}/{1})", _failedScanAttempts, MaxFailedScanAttempts);
                            await Task.Delay(HiCommandDelay);
                            await _auracastManager.StartScanning();
                        }
                        else
                        {
                            AuracastCleanupAfterStoppedScanAndResumeStreaming(false);
                        }

                        break;
                    }
                default:
                    // Cleanup runs before the dialog, so the search state is already off when the
                    // dialog appears.
                    AuracastCleanupAfterStoppedScanAndResumeStreaming(false);
                    ShowAuracastScanErrorDialog(args).FireAndForgetSafeAsync();
                    break;
            }
        }

        /// <summary>
        /// Shows the low-battery dialog only for a code in ShowAuracastScanErrorCodes and only
        /// while no other error dialog is open. The string ids are resource keys handed to the
        /// dialog view model.
        /// </summary>
        private async Task ShowAuracastScanErrorDialog(AuracastScanStatusEventArgs args)
        {
            if (_isErrorDialogShowing || !ShowAuracastScanErrorCodes.Contains(args.Code))
            {
                return;
            }

            _isErrorDialogShowing = true;

            string headerTitleStringsId = "WatchLowBat";
            string mainButtonTitleStringsId = "StreamingBarLowBattery";

            var parameter = new AuracastDialogParameter(headerTitleStringsId, mainButtonTitleStringsId);
            await _navigationService.Navigate<AuracastErrorDialogViewModel, AuracastDialogParameter>(parameter);
        }

        /// <summary>
        /// Handle Auracast stream events
        ///
        /// An error message will be displayed when an unexpected error occurs
        /// </summary>
        private void AuracastManager_OnStreamStatusChanged(object sender, AuracastStreamStatusEventArgs args)
        {
            // Stopped and SuspendedByHigherPriority only refresh the play icons. All other codes,
            // including ones not listed here, go to ShowAuracastStreamErrorDialog, which filters
            // them against ShowAuracastStreamErrorCodes.
            switch (args.Code)
            {
                case StreamStatusCodes.Stopped:
                    Logger.Info("Auracast stream stopped");
                    UpdatePlayStatus().FireAndForgetSafeAsync();
                    break;
                case StreamStatusCodes.SuspendedByHigherPriority:
                    UpdatePlayStatus().FireAndForgetSafeAsync();
                    Logger.Warn("Auracast stream suspended by higher priority");
                    break;
                case StreamStatusCodes.CommandFailed:
                case StreamStatusCodes.InvalidBroadcastCode:
                default:
                {
                    ShowAuracastStreamErrorDialog(args).FireAndForgetSafeAsync();
                    break;
                }
            }
        }

        /// <summary>
        /// Each listed code maps to a title and button text for the generic error dialog, except
        /// InvalidBroadcastCode, which reopens the password popup instead. Example:
        /// StreamingSourceNotFound gives the not-found title with a search-again button.
        /// </summary>
        private async Task ShowAuracastStreamErrorDialog(AuracastStreamStatusEventArgs args)
        {
            if (_isErrorDialogShowing || !ShowAuracastStreamErrorCodes.Contains(args.Code))
            {
                return;
            }

            _isErrorDialogShowing = true;
            string headerTitleStringsId;
            string mainButtonTitleStringsId;

            switch (args.Code)
            {
                case StreamStatusCodes.StreamingSourceNotFound:
                    headerTitleStringsId = "ACCSettingsBroadcastNotFound";
                    mainButtonTitleStringsId = "ACCSettingsSearchAgain";
                    break;
                case StreamStatusCodes.CommandFailed:
                    headerTitleStringsId = "ACCSettingsStreamingFailed";
                    mainButtonTitleStringsId = "NoHearingAidsMainButton";
                    break;
                case StreamStatusCodes.InvalidBroadcastCode:
                {
                    // The popup is offered again only for an encrypted, supported broadcast that
                    // already tried a code. In error mode the cached code is removed first, and a
                    // confirmed new code retries playback through the bar's command.
                    var streamer = MainStreamer?.AuracastStream;

                    if (streamer != null && streamer.IsEncrypted && streamer.IsSupported && streamer.BroadcastCode != null)
                    {
                        var navigationResult = await NavigateToAuracastPasswordPopup(MainStreamer, true);
                        if (navigationResult)
                        {
                            MainStreamer.BarCommand?.Execute();
                        }
                    }

                    // Returns before the generic dialog, so a wrong password never shows both the
                    // popup and an error dialog.
                    return;
                }

                default:
                    headerTitleStringsId = "ACCSettingsStreamingFailed";
                    mainButtonTitleStringsId = "NoHearingAidsMainButton";
                    break;
            }

            var parameter = new AuracastDialogParameter(headerTitleStringsId, mainButtonTitleStringsId);
            await _navigationService.Navigate<AuracastErrorDialogViewModel, AuracastDialogParameter>(parameter);
        }

        /// <summary>
        /// The flag always updates, but the list is reset only when nothing real occupies the main
        /// bar, so a playing streamer is never replaced by the introductory view.
        /// </summary>
        private void AuracastIntroductoryManager_OnAuracastIntroductoryChanged(object sender, bool showAuracastIntroductory)
        {
            ShowAuracastIntroductory = showAuracastIntroductory;

            // Reset available streamers to remove Auracast introductory view
            if (MainStreamer == null || MainStreamerIsAuracastPlaceholder)
            {
                ResetAll();
            }
        }

        #endregion

        /// <summary>
        /// Takes the available sources from the instrument with the best state. A source is kept
        /// when it is a streamer, when its bonded serial was seen in the scan results, or when it
        /// is the source now playing. Example: slot 7 with a scanned serial is kept, while slot 8,
        /// bonded but unseen and not current, is dropped unless it is a streamer.
        /// </summary>
        private (List<StreamSource>, List<AccessoryScanItem>) GetScannedAndAvailableBondedStreamSources()
        {
            var hearingInstrument = _hearingModel.CurrentHearingSystem.GetHearingInstrumentWithBestAvailableState();
            var availableAccessorySources = hearingInstrument.StreamSources.Where(ss => ss.IsAvailable);

            // Outside demo mode, ToList takes a snapshot, so later changes to FoundDevices do not
            // affect this pass.
            var scannedItems = DemoModeHelper.IsInDemoMode ? _demoScanResults : _accessoryScanManager.FoundDevices.ToList();
            var scannedSerialNumbers = scannedItems.Where(o => o.AdvertisementPackage?.Serialnumber != null)
                                                .Select(o => o.AdvertisementPackage.Serialnumber)
                                                .ToList();

            // A source with no bonded serial never counts as scanned.
            bool SourceExists(IStreamSource source) => source.BondedSerialNumber != null && scannedSerialNumbers.Exists(s => s.SequenceEqual(source.BondedSerialNumber));
            bool IsCurrentlyActiveSource(IStreamSource source) => source.ProgramSlot == hearingInstrument.CurrentStreamSourceSlotIndex;

            var scannedAndAvailableBondedStreamSources =
                availableAccessorySources.Where(o => o.IsSasStreamer || SourceExists(o) || IsCurrentlyActiveSource(o))
                                        .ToList();

            LogAvailableStreamSourcesAndScannedItems(scannedAndAvailableBondedStreamSources, scannedItems);

            return (scannedAndAvailableBondedStreamSources, scannedItems);
        }

        private void LogAvailableStreamSourcesAndScannedItems(List<StreamSource> scannedAndAvailableStreamingSources, List<AccessoryScanItem> scannedItems)
        {
            Logger.Trace("------------------------------------------------");
            Logger.Trace("Scanned and available bonded stream sources:");
            // Aggregate throws on an empty sequence, so each list is checked for items before
            // joining.
            Logger.Trace("Available stream sources: {0}", scannedAndAvailableStreamingSources.Count > 0 ? scannedAndAvailableStreamingSources.Select(ss => $"{ss.Name} ({ss.ProgramSlot})").Aggregate((ss1, ss2) => (ss1 + ", " + ss2)) : "none");
            Logger.Trace("Scanned items: {0}", scannedItems.Count > 0 ? scannedItems.Select(si => $"{si.Name} ({si.Uuid})").Aggregate((si1, si2) => (si1 + ", " + si2)) : "none");
            Logger.Trace("------------------------------------------------");
        }

        private void FilterOutMainStreamer(List<StreamSource> streamSources)
        {
            // With no main bar, nothing is filtered, and every source becomes a listed bar.
            if (MainStreamer == null)
            {
                return;
            }

            var mainStreamerSlotIndex = MainStreamer.SlotIndex;
            // Every source with the main bar's slot is removed from the caller's list.
            streamSources.RemoveAll(o => o.ProgramSlot == mainStreamerSlotIndex);
        }

        private void CleanStreamerList(List<StreamSource> streamSources)
        {
            // A bar is kept only when its slot is among the given sources. Placeholder and
            // Auracast bars go too unless a source carries slot -1 or 6.
            var availableProgramSlots = streamSources.Select(o => o.ProgramSlot);
            StreamerList.RemoveMany(o => !availableProgramSlots.Contains(o.SlotIndex));
        }

        private void UpdateAndSortStreamerList(List<StreamSource> streamSources)
        {
            // A bar is reused when the list already holds one for the source's slot, which keeps
            // bar identity for bindings. Only new slots get a freshly created bar.
            var streamers = streamSources.Select(streamSource =>
            {
                var streamer = GetStreamer(streamSource);
                if (streamer != null)
                {
                    AudioStreamsUxHelper.UpdateStreamer(streamer, streamSource, false);
                }

                return streamer ?? AudioStreamsUxHelper.CreateStreamerViewModel(streamSource, false, OnStreamerClicked);
            }).ToList();

            StreamerList.Clear();
            // Rebuilt in ascending slot order. Example: sources with slots 9 and 7 give the list
            // [7, 9].
            StreamerList.AddRange(streamers.OrderBy(s => s.SlotIndex));

            // After the rebuild, the bar for the instruments' current slot may now exist, so the
            // main bar is synced again if it does not match.
            if (!MainStreamerIsMatchingCurrentStreamSourceSlotIndex())
            {
                SetMainStreamerFromCurrentStreamSourceSlotIndex();
            }
        }

        private void UpdateMainStreamer(List<StreamSource> streamSources, List<AccessoryScanItem> scannedItems)
        {
            // The best-state instrument decides for both sides, so a one-sided state difference is
            // not seen here.
            var hearingInstrument = _hearingModel.CurrentHearingSystem.GetHearingInstrumentWithBestAvailableState();
            var currentStreamSourceSlotIndex = hearingInstrument.CurrentStreamSourceSlotIndex;

            // Check if HI is streaming audio or a phone call
            if (hearingInstrument.MixInState is HIMixInState.StreamMixIn or HIMixInState.StreamCrosslinkMixIn)
            {
                // During mixed-in phone or audio streaming, the placeholder logic in
                // ChangeStreamingBarState owns the main position, so it is left alone here.
                Logger.Trace("HI is streaming audio or phone call, not updating");
                return;
            }

            // CurrentStreamSourceSlotIndex of 1 - 5 = DA
            // CurrentStreamSourceSlotIndex 6 = Auracast
            // CurrentStreamSourceSlotIndex > 6 = SAS
            if (currentStreamSourceSlotIndex > AuracastSlotIndex
                && streamSources.All(ss => ss.ProgramSlot != currentStreamSourceSlotIndex))
            {
                // Example: the instruments play slot 8 but only slots 7 and 9 are available, so
                // the main bar is kept rather than replaced with a different accessory.
                Logger.Trace("Current stream (with index {0}) is not available, not updating", currentStreamSourceSlotIndex);
                return;
            }

            // If current action is Auracast streaming or Auracast search just return
            if (currentStreamSourceSlotIndex == AuracastSlotIndex || MainStreamer != null && MainStreamer.SlotIndex == AuracastSlotIndex)
            {
                // Auracast bars on the main position are managed by the scan and click paths, so a
                // list rebuild never replaces them.
                Logger.Trace("Current stream is Auracast or the MainStreamer is showing Auracast, not updating");
                return;
            }

            Logger.Trace("UpdateMainStreamer: Current MainStreamer: {0} (index {1}), available StreamSources: {2}", MainStreamer?.Title?.Text?.Text, MainStreamer?.SlotIndex, streamSources.Count);

            //Update existing MainStreamer
            var streamSource = GetStreamSource(streamSources, MainStreamer?.SlotIndex);
            // A real main bar whose slot is still available is kept and refreshed in place. A
            // placeholder main bar, or a slot that disappeared, leads to a new main bar.
            if (!MainStreamerIsPlaceholder && streamSource != null)
            {
                var scannedItem = GetScannedItem(scannedItems, streamSource);
                Logger.Trace("MainStreamer valid, updating streamer with active stream source: {0} ({1})", streamSource.Name, scannedItem?.Device?.UUID);
                AudioStreamsUxHelper.UpdateStreamer(MainStreamer, streamSource, true);
            }

            //Setup new MainStreamer
            else
            {
                Logger.Trace("MainStreamer not valid, creating new MainStreamer");
                NewMainStreamer(streamSources, scannedItems);
            }
        }

        /// <summary>
        /// If every connected instrument has a streamer mixed in and the current slot is among the
        /// sources, that source becomes the main bar and streaming is forced on it. Otherwise the
        /// first source becomes the main bar without starting or stopping anything. Callers pass a
        /// non-empty list, which First needs.
        /// </summary>
        private void NewMainStreamer(List<StreamSource> streamSources, List<AccessoryScanItem> scannedItems)
        {
            var currentHearingSystem = _hearingModel.CurrentHearingSystem;
            // HearingSystemAvailable is checked first, so with no qualifying instrument the mix-in
            // check is skipped and the first-source branch runs.
            var hasMixIn = HearingSystemAvailable
                           && currentHearingSystem.GetConnectedHearingInstruments().All(x => x.HasStreamerMixedIn);

            var currentStreamSourceSlotIndex = currentHearingSystem.GetHearingInstrumentWithBestAvailableState().CurrentStreamSourceSlotIndex;
            var currentMixInStreamSource = GetStreamSource(streamSources, currentStreamSourceSlotIndex);

            //Already streaming external audio, create MainStreamer from active stream
            if (hasMixIn && currentMixInStreamSource != null)
            {
                // The scanned item is used only for the UUID in the log line.
                var scannedItem = GetScannedItem(scannedItems, currentMixInStreamSource);
                CreateMainStreamerFromStreamSource(currentMixInStreamSource, scannedItem, true);
            }

            //First available StreamSource
            else
            {
                var scannedItem = GetScannedItem(scannedItems, streamSources.First());
                Logger.Trace("Create new MainStreamer from first available stream source. hasMixIn: {0}, currentMixInSource: {1}, currentStreamSourceSlotIndex: {2}", hasMixIn, currentMixInStreamSource?.Name ?? "null", currentStreamSourceSlotIndex);
                CreateMainStreamerFromStreamSource(streamSources.First(), scannedItem, false, false);
            }
        }

        /// <summary>
        /// stopCurrentStreaming defaults to true, so a caller that does not pass it stops the
        /// current stream before switching.
        /// </summary>
        private void CreateMainStreamerFromStreamSource(StreamSource newMainStreamSource,
            AccessoryScanItem scannedItem,
            bool forceStartStreaming,
            bool stopCurrentStreaming = true)
        {
            Logger.Trace("CreateMainStreamerFromStreamSource: {0} (index: {1}, uuid: {2}), forceStartStreaming: {3}, stopCurrentStreaming: {4}", newMainStreamSource.Name, newMainStreamSource.ProgramSlot, scannedItem?.Device?.UUID, forceStartStreaming, stopCurrentStreaming);
            var newMainStreamer = AudioStreamsUxHelper.CreateStreamerViewModel(newMainStreamSource, true, OnStreamerClicked);
            SwitchMainStreamer(newMainStreamer, forceStartStreaming, false, stopCurrentStreaming);
        }

        /// <summary>
        /// Runs on the main thread. Steps: stop the old stream when asked and allowed, swap the old
        /// main bar into the new bar's list position, make the new bar the main bar and start it if
        /// forced, then drop temporary placeholders and Auracast results from the list and refresh
        /// labels and count.
        /// </summary>
        private void SwitchMainStreamer(StreamerBarViewModel newMainStreamer, bool forceStartStreaming = false, bool inCallOrStreaming = false, bool stopCurrentStreaming = true)
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                Logger.Trace($"SwitchMainStreamer NewMainSteamer{(newMainStreamer.AuracastStream != null ? " (Auracast)" : "")}: {newMainStreamer.Title?.Text.Text}, forceStartStreaming: {forceStartStreaming}, inCallOrStreaming: {inCallOrStreaming}, stopCurrentStreaming: {stopCurrentStreaming}");

                //Stop previous main MainStreamer if not in call or streaming all - You cannot pause/stop phone calling or 'general streaming' audio
                if (stopCurrentStreaming && IsStreaming && !inCallOrStreaming && MainStreamer != null)
                {
                    // The stop step is skipped during calls and general streaming, because those
                    // streams cannot be paused from here.
                    await StartOrStopStreaming(false);
                }

                //Move old main MainStreamer to StreamerList
                MoveBackCurrentMainStreamerToStreamerList(newMainStreamer);

                //Setup new main MainStreamer
                AudioStreamsUxHelper.UpdateStreamer(newMainStreamer, true, false);
                // The new bar is marked as main before assignment, and StartOrStopStreaming reads
                // MainStreamer, so assignment must come before the start.
                MainStreamer = newMainStreamer;

                //Start streaming new main MainStreamer if ready.
                if (!MainStreamerIsPlaceholder && forceStartStreaming)
                {
                    // Placeholders never start a stream, even when a start is forced.
                    await StartOrStopStreaming(true);
                }

                //Clean StreamerList
                if (StreamerListContainsPlaceholder)
                {
                    // The three placeholders are removed by reference. A no-streaming placeholder
                    // created by ShowNoStreamingPlaceholder is a separate object and is not
                    // removed here.
                    if (StreamerList.Contains(_auracastPlaceholder))
                    {
                        StreamerList.Remove(_auracastPlaceholder);
                    }
                    if (StreamerList.Contains(_inCallPlaceholder))
                    {
                        StreamerList.Remove(_inCallPlaceholder);
                    }
                    if (StreamerList.Contains(_streamingAudioPlaceholder))
                    {
                        StreamerList.Remove(_streamingAudioPlaceholder);
                    }
                }

                // Once a bar is chosen, the search results are dropped. An Auracast bar already
                // moved to the main position is not in the list and survives.
                ClearAuracastItemsFromStreamerList();
                SetStreamerListState(null, StreamerListOpen); //Update labels

                // Awaited inside the posted lambda, so the count change is raised after the list
                // edits above.
                await RaisePropertyChanged(nameof(StreamerCount));
            });
        }

        /// <summary>
        /// Swaps only when the new main bar is in the list. The old main bar takes its index and
        /// then moves to its sorted position. If the new bar was not listed, the old main bar
        /// simply drops out of view. Example: main 10, list [7, 9], new main 7 gives [10, 9], then
        /// [9, 10].
        /// </summary>
        private void MoveBackCurrentMainStreamerToStreamerList(StreamerBarViewModel newMainStreamer)
        {
            if (MainStreamer == null)
            {
                return;
            }

            var streamerIndex = StreamerList.IndexOf(newMainStreamer);
            if (streamerIndex < 0)
            {
                return;
            }

            // The old main bar is marked as a list bar before it is placed in the list.
            AudioStreamsUxHelper.UpdateStreamer(MainStreamer, false, false);
            StreamerList[streamerIndex] = MainStreamer;
            ReorderStreamerList(streamerIndex);
        }

        /// <summary>
        /// Aborts in these cases: no instrument qualifies, two-sided systems disagree on slot or
        /// mix-in state, any connected instrument has no streamer mixed in, or the main bar already
        /// matches. Otherwise the listed bar for the current slot becomes the main bar, with a
        /// forced start and no stop.
        /// </summary>
        private void SetMainStreamerFromCurrentStreamSourceSlotIndex()
        {
            if (!HearingSystemAvailable)
            {
                return;
            }

            var currentHearingSystem = _hearingModel.CurrentHearingSystem;
            // Only stereo bilateral systems compare left against right. Mono setups use the
            // best-state instrument alone.
            var hearingSystemHasTwoSides = currentHearingSystem.Configuration == HearingSystemConfiguration.StereoBilateral;

            //Log info about changes
            Logger.Trace($"Current streamer slot  ║ {$"{MainStreamer?.SlotIndex}",14}{new string(' ', 13)} ║");
            // The numbers in the interpolation only pad the log table columns, and each side is
            // cut or padded to 12 characters.
            Logger.Trace($"HIs stream slot        ║ {$"{(!hearingSystemHasTwoSides ? $"{currentHearingSystem.GetHearingInstrumentWithBestAvailableState().CurrentStreamSourceSlotIndex}" : $"{currentHearingSystem.Left.CurrentStreamSourceSlotIndex,12} | {currentHearingSystem.Right.CurrentStreamSourceSlotIndex,12}")}",27} ║");
            Logger.Trace($"HIs MixInState         ║ {$"{(!hearingSystemHasTwoSides ? $"{currentHearingSystem.GetHearingInstrumentWithBestAvailableState().MixInState}" : currentHearingSystem.Left.MixInState.ToString().PadLeft(12).Substring(0, 12) + " | " + currentHearingSystem.Right.MixInState.ToString().PadLeft(12).Substring(0, 12))}",27} ║");
            Logger.Trace($"HIs HasStreamerMixedIn ║ {$"{(!hearingSystemHasTwoSides ? $"{currentHearingSystem.GetHearingInstrumentWithBestAvailableState().HasStreamerMixedIn}" : currentHearingSystem.Left.HasStreamerMixedIn.ToString().PadLeft(12).Substring(0, 12) + " | " + currentHearingSystem.Right.HasStreamerMixedIn.ToString().PadLeft(12).Substring(0, 12))}",27} ║");

            //Abort - if HISystem has 2 HI's and their slot-index doesn't match, it's because a HI has not been paired with one of the currentHearingSystem Stream-Sources. Exp: Cyvezo Multi-Mic stream source
            if (hearingSystemHasTwoSides && currentHearingSystem.Right.CurrentStreamSourceSlotIndex != currentHearingSystem.Left.CurrentStreamSourceSlotIndex)
            {
                Logger.Trace($"No streamer slot set   ║ {$"{"Mismatched stream slots",27}"} ║");
                return;
            }

            //Abort - if HISystem has 2 HI's and their MixInState don't match, it's because a HI has not been paired with one of the currentHearingSystem Stream-Sources. Exp: Cyvezo Multi-Mic stream source
            if (hearingSystemHasTwoSides && currentHearingSystem.Right.MixInState != currentHearingSystem.Left.MixInState)
            {
                Logger.Trace($"No streamer slot set   ║ {$"{"Mismatched MixInState",27}"} ║");
                return;
            }

            // Abort - if any HI's not mixing in
            if (!currentHearingSystem.GetConnectedHearingInstruments().All(x => x.HasStreamerMixedIn))
            {
                // Switching is allowed only while every connected instrument reports a mixed-in
                // streamer.
                Logger.Trace($"No streamer slot set   ║ {$"{"Streamer not mixed in",27}"} ║");
                return;
            }

            //Abort - if HISystem streamer and MainStreamer is already in sync
            if (MainStreamerIsMatchingCurrentStreamSourceSlotIndex())
            {
                Logger.Trace($"No streamer slot set   ║ {$"{"Already main streamer",27}"} ║");
                return;
            }

            //Get new active streamer
            var currentStreamSourceSlotIndex = currentHearingSystem.GetHearingInstrumentWithBestAvailableState().CurrentStreamSourceSlotIndex;
            // The lookup searches only the list, so a slot that is on the main bar gives null
            // here.
            var streamerBarViewModel = GetStreamer(currentStreamSourceSlotIndex);

            // This only happens in rare cases e.g. SAS streaming while connecting to a new bond
            // Abort and retry to get existing streamer
            if (currentStreamSourceSlotIndex != AuracastSlotIndex && (StreamerList.Count == 0 || streamerBarViewModel == null))
            {
                // A missing bar for a non-Auracast slot asks for a list rebuild, and the rebuild
                // calls back into this method through UpdateAndSortStreamerList. The counter
                // bounds that loop.
                Logger.Trace($"No streamer slot set   ║ {$"{"Streamer not in list",27}"} ║");

                if (_triesToGetExistingStreamer < MaxTriesToGetExistingStreamer)
                {
                    _triesToGetExistingStreamer++;
                    Logger.Trace($"SetMainStreamerFromCurrentStreamSourceSlotIndex - Retry to get existing streamer (attempt {_triesToGetExistingStreamer}/{MaxTriesToGetExistingStreamer})");
                    // The rebuild may now find and list the source, and the nested call can then
                    // switch to it.
                    UpdateStreamersListState();
                }
                else
                {
                    // Resetting at the limit lets a later event begin a fresh round of attempts.
                    _triesToGetExistingStreamer = 0;
                    Logger.Trace($"SetMainStreamerFromCurrentStreamSourceSlotIndex - No existing streamer found after {MaxTriesToGetExistingStreamer} attempts");
                }

                return;
            }

            // An Auracast slot may have no listed bar; GetActiveAuracastStreaming builds the main
            // bar for the active broadcast instead.
            if (streamerBarViewModel == null)
            {
                // A listed Auracast bar is switched to like any other bar, so this return happens
                // only when the list holds no Auracast bar.
                return;
            }

            // A successful lookup clears the retry counter so later misses start from zero.
            _triesToGetExistingStreamer = 0;
            Logger.Trace($"Set new streamer slot  ║ {$"{currentStreamSourceSlotIndex,14}",-27} ║");
            // The start is forced but nothing is stopped, because the instruments are already on
            // this slot.
            SwitchMainStreamer(streamerBarViewModel, true, false, false);
        }

        /// <summary>
        /// The first run may show the introductory dialog instead of a search. Otherwise accessory
        /// scan events are muted, the list opens in search mode, a playing main bar is replaced by
        /// a no-streaming placeholder, and the instruments' stream is stopped before scanning.
        /// Initialisation or scan failures end the search and restore the previous bar.
        /// </summary>
        private async Task StartAuracastScan()
        {
            if (ShouldShowAuracastIntroductionDialog())
            {
                await ShowAuracastIntroductionDialog();
                return;
            }

            Logger.Trace("StartAuracastScan");

            // Stop hearing device searching
            StopListeningToAccessoryScanEvents();

            // Setting this before SetStreamerListState makes the labels show the searching state.
            IsAuracastSearching = true;
            SetStreamerListState(true, true);
            // Results from an earlier search are cleared so only fresh results appear.
            ClearAuracastItemsFromStreamerList();

            // The main bar must be non-null here, because IsPlaying is read without a null check.
            if (MainStreamer.IsPlaying)
            {
                ShowNoStreamingPlaceholder();
            }

            // It was found that the HI will not instantly stop the stream, so we must send the stop stream command and wait for a short while
            await _auracastManager.StopStreaming();
            // Part of the wait described above.
            Task.Delay(HiCommandDelay).Wait();

            // The scan needs an initialised manager. On failure the search state is rolled back
            // and the previous main bar restored.
            if (!_auracastManagerInitialized && !await InitializeAuracastManager())
            {
                Logger.Error("Auracast manager not initialized");
                AuracastCleanupAfterStoppedScanAndResumeStreaming(true);
                return;
            }

            try
            {
                // Exceptions from starting the scan are caught, so the search state does not stay
                // on when the scan never began.
                await _auracastManager.StartScanning();
            }
            catch (Exception err)
            {
                Logger.Error(err, "Auracast scan failed");
                AuracastCleanupAfterStoppedScanAndResumeStreaming(true);
            }
        }

        /// <summary>
        /// A success is kept in _auracastManagerInitialized and returned at once on later calls. A
        /// failure leaves the flag false, so the next caller tries again.
        /// </summary>
        private async Task<bool> InitializeAuracastManager()
        {
            if (_auracastManagerInitialized)
            {
                return true;
            }

            var auracastManagerConfiguration = new AuracastManagerConfiguration();
            _auracastManagerInitialized = await _auracastManager.Initialize(auracastManagerConfiguration);
            return _auracastManagerInitialized;
        }

        /// <summary>
        /// The method waits on a local completion source that either button completes. Both buttons
        /// store the shown flag so the dialog does not return, and the search button also starts a
        /// scan.
        /// </summary>
        private async Task ShowAuracastIntroductionDialog()
        {
            TaskCompletionSource<bool> _auracastIntroDialogCompletionSource = new TaskCompletionSource<bool>();

            var okButton = DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("ConsentPopupButtonOK"), new MvxCommand(() =>
            {
                _persistenceManager.SetUserSetting("settings.auracast.introduction.shown", true);
                _auracastIntroDialogCompletionSource.TrySetResult(true);
            }));

            var searchButton = DialogViewModelInitArguments.CreateBoldButton(new StringsIds("CompatibilityButtonSearch"), new MvxCommand(() =>
            {
                _persistenceManager.SetUserSetting("settings.auracast.introduction.shown", true);
                // StartAuracastScan is called without await, so the dialog task completes while
                // the scan is still starting. ShouldShowAuracastIntroductionDialog is already
                // false then, because the flag was stored on the line before.
                StartAuracastScan();
                _auracastIntroDialogCompletionSource.TrySetResult(true);
            }));

            DialogViewModel.ShowDialog(new StringsIds("ACCSettingsAuracastToggle"),
                                        new StringsIds("AuracastInfoDialogBody"),
                                        new[] { okButton, searchButton },
                                        image: new IconViewModel { IconName = "Auracast_120", NormalColor = new PelnoDor { Red = 0, Green = 130, Blue = 252, Alpha = 255 } });

            await _auracastIntroDialogCompletionSource.Task;
        }

        /// <summary>
        /// The dialog appears only when it has not been shown before, the hearing system is fully
        /// connected and both instruments support Auracast. Any failed condition returns false.
        /// </summary>
        private bool ShouldShowAuracastIntroductionDialog()
        {
            var hasShownAuracastIntroductionDialog = _persistenceManager.GetUserSettingAsBool("settings.auracast.introduction.shown", false);
            if (hasShownAuracastIntroductionDialog)
            {
                return false;
            }

            var hearingSystemIsPaired = _hearingModel.CurrentHearingSystem.HearingSystemFullyConnected();
            if (!hearingSystemIsPaired)
            {
                return false;
            }

            var auracastIsNotSupportedByAllHearingAids = !_hearingModel.CurrentHearingSystem.IsFeatureSupportedByBothInstruments(SupportedFeatures.Auracast);
            if (auracastIsNotSupportedByAllHearingAids)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Remembers the current main bar so RemoveSearchWhileStreaming can bring it back after the
        /// search. The placeholder reuses the bar's left icon, and switching with a stop ends the
        /// current stream.
        /// </summary>
        private void ShowNoStreamingPlaceholder()
        {
            _previousMainStreamer = MainStreamer;
            var placeholder = AudioStreamsUxHelper.CreateNoStreamingPlaceholder(MainStreamer.LeftIcon);
            SwitchMainStreamer(placeholder, false, false, true);
        }

        /// <summary>
        /// A main bar with BLE data on either side goes through the Auracast manager. Start sets
        /// the loading state, and stop refreshes the play icons. Every other bar is started by
        /// assigning its slot to each instrument and stopped through StopStream on each instrument.
        /// </summary>
        private async Task StartOrStopStreaming(bool startStream)
        {
            Logger.Trace($"StartOrStopStreaming - StartStream:{startStream}");

            // An Auracast bar with no BLE data on either side, or Auracast support being off,
            // falls through to the instrument path.
            if (IsAuracastSupported && (MainStreamer?.AuracastStream?.Left?.BleData != null || MainStreamer?.AuracastStream?.Right?.BleData != null))
            {
                if (startStream)
                {
                    await _auracastManager.StartStreaming(MainStreamer.AuracastStream);
                    UpdatePlayStatusWithLoadAuracastStream();
                }
                else
                {
                    await _auracastManager.StopStreaming();
                    await UpdatePlayStatus();
                }
            }
            else
            {
                //Streaming - Async invoke with a delay between commands
                _hearingModel.CurrentHearingSystem.Instruments.ForEach(hi =>
                {
                    if (startStream)
                    {
                        // The bar's slot is assigned to each instrument to start streaming it.
                        hi.CurrentStreamSourceSlotIndex = MainStreamer.SlotIndex;

                        // Skips hi.StreamSourceUpdate and manually sets HearingInstrumentStreamStatusType
                        if (DemoModeHelper.IsInDemoMode)
                        {
                            hi.StreamStatusType = StreamStatusType.MixIn;
                            ((HearingInstrument)hi).SetMixInState(HIMixInState.StreamerMixIn);
                        }
                    }
                    else
                    {
                        // Every instrument is stopped, whatever source it was playing.
                        hi.StopStream();

                        // Skips hi.StreamSourceUpdate and manually sets HearingInstrumentStreamStatusType
                        if (DemoModeHelper.IsInDemoMode)
                        {
                            hi.StreamStatusType = StreamStatusType.None;
                            ((HearingInstrument)hi).SetMixInState(HIMixInState.NoStreamMixIn);
                        }
                    }
                });

                // Outside demo mode, the instrument status may not have changed yet. The
                // StreamStatusType change handler refreshes the icons again later.
                await UpdatePlayStatus();
            }
        }

        /// <summary>
        /// Moves the item at the given index left or right until it is in slot order. This assumes
        /// the rest of the list is already sorted. Example: [7, 12, 9] from index 1 swaps 12 with
        /// 9, giving [7, 9, 12], and stops at index 2.
        /// </summary>
        private void ReorderStreamerList(int index)
        {
            while (true)
            {
                if (StreamerList.Count > index + 1
                    && StreamerList[index].SlotIndex > StreamerList[index + 1].SlotIndex)
                {
                    StreamerList.Move(index, index + 1);
                    index = index + 1;
                }
                else if (index > 0
                         && StreamerList[index].SlotIndex < StreamerList[index - 1].SlotIndex)
                {
                    StreamerList.Move(index, index - 1);
                    index = index - 1;
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Order: debounce, instrument availability, the Auracast placeholder starting a search,
        /// then only paired-accessory bars or supported broadcasts go on. Encrypted broadcasts get
        /// a code from the cache or the popup. The search stops, then the main bar toggles play or
        /// a different bar becomes the main bar. Finally the list is closed and scan events resume.
        /// </summary>
        private async Task OnStreamerClicked(StreamerBarViewModel streamer)
        {
            // The time is updated only after this check, so repeated fast clicks keep being
            // compared against the last accepted click.
            if ((DateTime.Now - _lastClickTime).TotalMilliseconds < _streamerClickedTimeDelayInMs)
            {
                Logger.Trace("OnStreamerClicked - Clicked too fast. Ignoring click. Time since last click: {0}", (DateTime.Now - _lastClickTime).TotalMilliseconds);
                return;
            }

            _lastClickTime = DateTime.Now;
            Logger.Trace("OnStreamerClicked " + streamer.Title.Text.Text);

            if (!HearingSystemAvailable)
            {
                return;
            }

            if (streamer == _auracastPlaceholder)
            {
                await StartAuracastScan();
                return;
            }

            // Bars on slots at or below the Auracast slot go on only when they carry a supported
            // broadcast. Other clicks end here without action.
            if (streamer.SlotIndex > AuracastSlotIndex || (streamer.AuracastStream?.IsSupported ?? false))
            {
                // A code is needed only when an encrypted broadcast is not already playing.
                if (streamer.AuracastStream is
                    {
                        IsEncrypted: true,
                    } &&
                    !streamer.IsPlaying)
                {
                    var streamerBroadcastCode = streamer.AuracastStream?.BroadcastCode;
                    if (streamerBroadcastCode == null || streamerBroadcastCode.Length == 0)
                    {
                        // The cache is keyed by Bluetooth address, the same key
                        // NavigateToAuracastPasswordPopup and GetActiveAuracastStreaming use when
                        // they store codes.
                        var cachedPassword = _auracastPasswordCache.TryGetFromCache(streamer.AuracastStream.BluetoothAddress);
                        if (cachedPassword != null)
                        {
                            // If successful update streamer to stream the Auracast source
                            streamer.AuracastStream.BroadcastCode = cachedPassword;
                        }
                        else
                        {
                            // A confirmed popup has already set the code on the stream, so the
                            // flow continues straight to streaming.
                            var navigationResult = await NavigateToAuracastPasswordPopup(streamer);
                            if (!navigationResult)
                            {
                                // If cancelled do nothing
                                return;
                            }
                        }
                    }
                }

                if (IsAuracastSearching)
                {
                    // If the scan cannot be stopped, the click is dropped and the search state
                    // stays on.
                    if (!await _auracastManager.StopScanning())
                    {
                        Logger.Warn("Failed to stop Auracast scan, exiting OnStreamerClicked");
                        return;
                    }

                    IsAuracastSearching = false;
                }

                // Clicking the main bar stops a stream that is still loading, and otherwise
                // toggles between start and stop based on IsStreaming.
                if (streamer == MainStreamer)
                {
                    if (MainStreamer.IsLoading)
                    {
                        await StartOrStopStreaming(false);
                    }
                    else
                    {
                        await StartOrStopStreaming(!IsStreaming);
                    }
                }
                else
                {
                    // A stop before switching is requested only when the current main bar is an
                    // Auracast bar. For accessory bars, the instruments move to the new slot
                    // through the forced start.
                    var stopCurrentHearingInstrumentStream = (MainStreamer.SlotIndex == AuracastSlotIndex);

                    SwitchMainStreamer(streamer, true, false, stopCurrentHearingInstrumentStream);
                }

                // When the search had replaced the main bar with a placeholder, the bar from
                // before the search is brought back.
                if (MainStreamerIsPlaceholder)
                {
                    RemoveSearchWhileStreaming();
                }

                SetStreamerListState(false, false);
                ClearAuracastItemsFromStreamerList();
                CleanPlaceholders();

                //Resubscribe to show DA devices alike
                _updatingPlayStatus = true;
                // Described at the _updatingPlayStatus field.
                StartListeningToAccessoryScanEvents();
                _updatingPlayStatus = false;
            }
        }

        /// <summary>
        /// Removing before adding keeps exactly one subscription, even if the handler was still
        /// attached. The direct call then rebuilds the list at once instead of waiting for the next
        /// scan change.
        /// </summary>
        private void StartListeningToAccessoryScanEvents()
        {
            _accessoryScanManager.FoundDevices.CollectionChanged -= AccessoryScanManager_FoundDevicesOnCollectionChanged;
            _accessoryScanManager.FoundDevices.CollectionChanged += AccessoryScanManager_FoundDevicesOnCollectionChanged;
            AccessoryScanManager_FoundDevicesOnCollectionChanged(null, null);
        }

        /// <summary>
        /// While unsubscribed, UpdateStreamersListState still runs from instrument events. During a
        /// search it returns early once an Auracast bar is listed.
        /// </summary>
        private void StopListeningToAccessoryScanEvents()
        {
            _accessoryScanManager.FoundDevices.CollectionChanged -= AccessoryScanManager_FoundDevicesOnCollectionChanged;
        }

        /// <summary>
        /// Ignored without Auracast, without a qualifying instrument, or while searching. With the
        /// list closed and at least two streamers it opens the list, showing labels only if the
        /// list has bars. Otherwise, with the list open or any streamer present, it starts a
        /// search. Example: one streamer and a closed list starts a search.
        /// </summary>
        private async Task HeaderBarLeftClicked()
        {
            Logger.Trace("HeaderBarLeftClicked");

            if (!IsAuracastSupported)
            {
                return;
            }

            if (!HearingSystemAvailable)
            {
                return;
            }

            if (IsAuracastSearching)
            {
                return;
            }

            if (!StreamerListOpen && StreamerCount > 1)
            {
                SetStreamerListState(true, StreamerList.Count > 0);
            }
            else if (StreamerListOpen || StreamerCount > 0)
            {
                await StartAuracastScan();
            }
        }

        /// <summary>
        /// Outside an Auracast search, this only toggles the list. During a search it stops the
        /// scan and restores streaming, and leaves everything unchanged if the stop fails.
        /// </summary>
        private async Task HeaderBarRightClicked()
        {
            Logger.Trace("HeaderBarRightClicked");

            if (!IsAuracastSupported || !IsAuracastSearching)
            {
                SetStreamerListState(!StreamerListOpen, !StreamerListOpen);
                return;
            }

            if (!await _auracastManager.StopScanning())
            {
                Logger.Warn("Failed to stop Auracast scan, exiting HeaderBarRightClicked");
                return;
            }

            AuracastCleanupAfterStoppedScanAndResumeStreaming(true);
        }

        /// <summary>
        /// Ends the search state. With resumeStreaming true and a placeholder on the main bar, the
        /// bar from before the search is brought back. Search results are cleared, the list closes
        /// and scan events are resubscribed, which also rebuilds the list.
        /// </summary>
        private void AuracastCleanupAfterStoppedScanAndResumeStreaming(bool resumeStreaming)
        {
            IsAuracastSearching = false;
            if (resumeStreaming && MainStreamerIsPlaceholder)
            {
                RemoveSearchWhileStreaming();
            }

            ClearAuracastItemsFromStreamerList();
            SetStreamerListState(false, false);
            CleanPlaceholders();

            StartListeningToAccessoryScanEvents();
        }

        /// <summary>
        /// Restores the remembered main bar by swapping it with the current placeholder. Nothing
        /// happens when the remembered bar is already main, missing or a placeholder. It is added
        /// to the list first so SwitchMainStreamer can swap the placeholder into its index, and the
        /// placeholder is then removed from the list and remembered instead.
        /// </summary>
        private void RemoveSearchWhileStreaming()
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                Logger.Trace($"RemoveSearchWhileStreaming Start - Current MainStreamer, PreviousMainStreamer: {MainStreamer.SlotIndex}, {_previousMainStreamer?.SlotIndex}");

                // A placeholder as the remembered bar would only swap one placeholder for another,
                // so that case is skipped.
                if (MainStreamer == _previousMainStreamer || _previousMainStreamer == null || _previousMainStreamer.SlotIndex == PlaceholderSlotIndex)
                {
                    return;
                }

                var currentMainStreamer = MainStreamer;

                if (!StreamerList.Contains(_previousMainStreamer))
                {
                    StreamerList.Add(_previousMainStreamer);
                }

                // A forced start without a stop resumes the restored bar's stream.
                SwitchMainStreamer(_previousMainStreamer, true, false, false);

                _previousMainStreamer = currentMainStreamer;
                StreamerList.Remove(_previousMainStreamer);

                // ShowHeaderBar depends on whether the main bar is a placeholder, so the swap
                // needs a fresh notification.
                RaisePropertyChanged(nameof(ShowHeaderBar));

                Logger.Trace($"RemoveSearchWhileStreaming End - Current MainStreamer, PreviousMainStreamer: {MainStreamer.SlotIndex}, {_previousMainStreamer?.SlotIndex}");
            });
        }

        private void ClearAuracastItemsFromStreamerList()
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                // Copied with ToList, so removal does not change the collection being enumerated.
                var auracastStreamers = StreamerList.Where(s => s.SlotIndex == AuracastSlotIndex).ToList();
                if (!auracastStreamers.Any())
                {
                    return;
                }

                StreamerList.RemoveItems(auracastStreamers);
                // The count is raised only when something was actually removed.
                RaisePropertyChanged(nameof(StreamerCount));
            });
        }

        /// <summary>
        /// A null open value keeps the current open state. The header labels are recomputed on
        /// every call from the support, visibility, search and paired-device flags.
        /// </summary>
        private void SetStreamerListState(bool? openStreamerList, bool listVisible)
        {
            if (openStreamerList != null)
            {
                StreamerListOpen = (bool)openStreamerList;
            }

            AudioStreamsUxHelper.UpdateLabels(IsAuracastSupported, listVisible, IsAuracastSearching, StreamerListContainPairedDevice, HeaderLeftLabel, HeaderRightLabel);
        }

        /// <summary>
        /// Ensures that what's in focus is either the HeaderBar, the MainBar or a Placeholder
        /// </summary>
        /// <param name="hearingInstrument"></param>
        private void ChangeStreamingBarState(IHearingInstrument hearingInstrument)
        {
            Logger.Trace("ChangeStreamingBarState {0} HIMixInState: {1}", hearingInstrument.Side, hearingInstrument.MixInState);

            // For stream or crosslink mix-in, an in-call or streaming placeholder takes the main
            // position, unless there are no streamers at all. For any other mix-in state, a
            // placeholder on the main bar is replaced by the remembered bar, and a real main bar
            // is left untouched.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                switch (hearingInstrument.MixInState)
                {
                    case HIMixInState.StreamMixIn:
                    case HIMixInState.StreamCrosslinkMixIn:

                        if (!StreamerList.Any() && MainStreamer == null)
                        {
                            return;
                        }

                        // The call manager decides which placeholder shows, so a call and ordinary
                        // mixed-in audio look different.
                        var placeholder = _callManager.IsInCall ? _inCallPlaceholder : _streamingAudioPlaceholder;
                        // True means the placeholder was already main, so the header notification
                        // below is skipped.
                        if (ActivatePlaceholder(placeholder, true))
                        {
                            return;
                        }

                        break;
                    default:

                        // When mix-in ends, the placeholder leaves and the bar remembered on
                        // activation returns.
                        if (MainStreamer == _streamingAudioPlaceholder)
                        {
                            InactivatePlaceholder(_streamingAudioPlaceholder, true);
                        }
                        else if (MainStreamer == _inCallPlaceholder)
                        {
                            InactivatePlaceholder(_inCallPlaceholder, true);
                        }
                        else
                        {
                            return;
                        }

                        break;
                }

                RaisePropertyChanged(nameof(ShowHeaderBar));
            });
        }

        /// <summary>
        /// The remembered bar is added to the list so the swap can put the placeholder at its
        /// index. The placeholder is then removed from the list and remembered. Passing
        /// inCallOrStreaming keeps the switch from sending a stop command.
        /// </summary>
        private void InactivatePlaceholder(StreamerBarViewModel placeholder, bool inCallOrStreaming)
        {
            if (!StreamerList.Contains(_previousMainStreamer))
            {
                StreamerList.Add(_previousMainStreamer);
            }

            SwitchMainStreamer(_previousMainStreamer, false, inCallOrStreaming, true);

            _previousMainStreamer = placeholder;
            StreamerList.Remove(_previousMainStreamer);
        }

        /// <summary>
        /// Returns true without changes when the placeholder is already main. Otherwise it
        /// remembers the current main bar and swaps the placeholder in through a temporary list
        /// entry, so the old main bar lands in the list at the placeholder's index. It returns
        /// false to say a switch took place.
        /// </summary>
        private bool ActivatePlaceholder(StreamerBarViewModel placeholder, bool inCallOrStreaming)
        {
            if (MainStreamer == placeholder)
            {
                return true;
            }

            if (MainStreamer != placeholder && _previousMainStreamer != MainStreamer)
            {
                _previousMainStreamer = MainStreamer;
            }

            // The temporary list entry gives MoveBackCurrentMainStreamerToStreamerList an index
            // for the old main bar.
            StreamerList.Add(placeholder);
            SwitchMainStreamer(placeholder, false, inCallOrStreaming, true);

            StreamerList.Remove(placeholder);

            return false;
        }

        private async Task<bool> NavigateToAuracastPasswordPopup(StreamerBarViewModel streamer, bool isError = false)
        {
            // Only a broadcast known to be unencrypted returns false at once. A null streamer or
            // stream goes on to the lines below.
            if (streamer?.AuracastStream?.IsEncrypted is false)
            {
                return false;
            }

            if (isError)
            {
                Logger.Warn("Invalid broadcast code, Auracast password popup will be shown");
                // In error mode the cached code is removed, so the failed code is not reused on
                // the next click.
                _auracastPasswordCache.InvalidateCache(streamer.AuracastStream.BluetoothAddress);
            }
            else
            {
                Logger.Debug("No broadcast code saved, Auracast password popup will be shown");
            }

            // Built through IoC and filled before navigation. The popup shows the broadcast name
            // and the current code, and reports whether this is a retry after an error.
            var enterAuracastPasswordViewModel = Mvx.IoCProvider.IoCConstruct<EnterAuracastPasswordViewModel>();
            enterAuracastPasswordViewModel.SetInitialData(streamer.AuracastStream.Name, streamer.AuracastStream.BroadcastCode, isError);

            await _navigationService.Navigate(enterAuracastPasswordViewModel);

            // The view model's last navigation result tells a confirmed entry apart from a cancel.
            if (await enterAuracastPasswordViewModel.GetLastNavigationResult())
            {
                // Update and cache updated broadcast code
                _auracastPasswordCache.InsertOrUpdateCache(streamer.AuracastStream.BluetoothAddress, enterAuracastPasswordViewModel.BroadcastCode);
                // The new code is cached and also set on the stream object the bar holds, so the
                // following start uses it.
                streamer.AuracastStream.BroadcastCode = enterAuracastPasswordViewModel.BroadcastCode;
                Logger.Info("Auracast broadcast code saved");
                return true;
            }

            // After a cancel the code is cleared, so the next click prompts again unless the cache
            // supplies one.
            streamer.AuracastStream.BroadcastCode = null;
            Logger.Info("Auracast broadcast code was not saved - password popup cancelled");
            return false;
        }

        /// <summary>
        /// Returns the space the bars take in each layout. Without Auracast: one streamer gives 47,
        /// two or more give 85, none gives 0. With Auracast: a placeholder main bar gives 85 while
        /// searching and 47 otherwise, and any real streamer gives 85.
        /// </summary>
        public int GetOccupiedSpace()
        {
            if (!IsAuracastSupported)
            {
                return StreamerCount switch
                {
                    1 => 47,
                    >=2 => 85,
                    _ => 0
                };
            }

            // Auracast supported
            if (MainStreamerIsPlaceholder)
            {
                if (IsAuracastSearching)
                {
                    return 85;
                }

                return 47;
            }

            if (StreamerCount > 0)
            {
                return 85;
            }

            return 0;
        }

        /// <summary>
        /// Skips sources known to have no battery. For the rest, it finds a scan result by serial
        /// with a known accessory type. An undecided HasBattery is settled once from that type:
        /// remotes true, streamers false, other types left undecided. The battery level is copied
        /// only when HasBattery is true.
        /// </summary>
        private void UpdateAccessoryBatteryLevel(List<StreamSource> streamers, List<AccessoryScanItem> scannedItems)
        {
            foreach (var streamSource in streamers.Where(x => x.HasBattery != false))
            {
                // Requires a non-null bonded serial on any source it reaches, because
                // SequenceEqual throws on a null argument.
                var scannedItem = scannedItems?.FirstOrDefault(x => x.AdvertisementPackage != null && x.AdvertisementPackage.Serialnumber != null && x.AdvertisementPackage.Serialnumber.SequenceEqual(streamSource.BondedSerialNumber) && x.AdvertisementPackage.AccessoryType != AccessoryType.Unknown);

                if (scannedItem != null)
                {
                    if (streamSource.HasBattery == null)
                    {
                        streamSource.HasBattery = scannedItem.AdvertisementPackage.AccessoryType switch
                        {
                            AccessoryType.Remote => true,
                            AccessoryType.Sas => false,
                            _ => null
                        };
                    }
                    if (streamSource.HasBattery == true)
                    {
                        streamSource.BatteryLevel = scannedItem.AdvertisementPackage.BatteryLevel;
                    }
                }
            }
        }
    }
}
