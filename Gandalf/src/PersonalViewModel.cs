/*
 * Builds and maintains the model behind a personal menu screen. The root menu has up to four
 * groups: hearing aid, paired accessories, learning and assist. Each item, badge and disabled
 * state comes from the current hearing system, the stored accessories, cloud availability,
 * consent, permissions, demo mode and persisted settings. Most change sources (hearing instrument
 * State or charging changes, badge totals, cloud and registration events, accessory rename or
 * delete) end in UpdateMenu, which rebuilds the whole tree and replaces Menu instead of editing
 * items in place. Subscriptions are made in the constructor and InitMenu, removed when the view
 * disappears, and re-added when it appears, with detach run before attach. A few items are kept in
 * fields so that asynchronous permission or pairing checks can set their badges after the menu is
 * built.
 */
using H.Mobile.Binding;
using H.Mobile.Navigation;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Persistence;
using CyveZo.App.Accessory.Device;
using CyveZo.App.Accessory.Enums;
using CyveZo.App.Accessory.Extensions;
using CyveZo.App.Accessory.Managers;
using CyveZo.App.BLE;
using CyveZo.App.Cloud;
using CyveZo.App.HI;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;
using CyveZo.App.Model.Consent;
using CyveZo.App.Model.FirmwareUpdate;
using CyveZo.App.Tracking;
using CyveZo.XPlatform.CommonDataFormatAPI.Models;
using CyveZo.App.Model.Helpers;
using CyveZo.XPlatform.CloudCommonData;
using MenuItemGroupViewModel = Gandalf.MenuItemGroupViewModel;
using DialogViewModel = Gandalf.ViewModels.DialogViewModel;
using ColorStyles = Gandalf.ColorStyles;
using BadgeViewModel = Gandalf.ViewModels.UpdatesAndRequests.BadgeViewModel;
using HeaderViewModelFactory = Gandalf.ViewModels.Common.Factories.HeaderViewModelFactory;
using StringsIds = Gandalf.Classes.StringsIds;
using UITestIDs = Gandalf.UITestIDs;
using IconViewModel = Gandalf.ViewModels.Common.IconViewModel;
using Strings = Resources.Strings;
using ActionQueue = Gandalf.Cross.Events.Queue.ActionQueue;
using Platform = H.Mobile.Platform;
using HearingInstrumentCheckerData = CyveZo.App.Model.HearingInstrumentCheckerJSON.HearingInstrumentCheckerData;
using Gandalf.ViewModels;
using Gandalf.Classes;
using Gandalf.Cross;
using Gandalf.Cross.Events.Queue;
using Gandalf.Enums;
using Gandalf.Brands;
using Gandalf.CommonPermissions;
using Gandalf.ViewModels.FittingRating;
using Gandalf.FitPic.Ink;
using Gandalf.FitPic.Interfaces;
using Gandalf.Managers.VoipManager;
using Gandalf.ROS.RFU;
using Gandalf.ROS.RSR;
using Gandalf.Helpers;
using Gandalf.Extensions;
using Gandalf.Accessory.FirmwareUpdate.Helpers;
using Gandalf.Accessory.Settings.Base;
using Gandalf.Accessory.Settings.Interfaces;
using Gandalf.Accessory.Settings.Page.Base;
using Gandalf.TapControl.Page;
using Gandalf.ViewModels.Help;
using Gandalf.ViewModels.OpenTok;
using Gandalf.ROS.UpdatesAndRequests;
using Gandalf.FitPic;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using CyveZo.App.Model.Managers;
using Gandalf.ViewModels.Common;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using MenuViewModel = Gandalf.MenuViewModel;
using MenuItemViewModel = Gandalf.MenuItemViewModel;
using CommandMenuItemViewModel = Gandalf.CommandMenuItemViewModel;

namespace Gandalf
{
    /// <summary>
    /// View model for the personal menu, exposed to the view through the Menu property, which is
    /// replaced wholesale on each rebuild.
    /// </summary>
    public class PersonalViewModel : MvxViewModel
    {
        private readonly IConsentManager _consentManager;
        private readonly IPersistenceManager _persistenceManager;
        private readonly ICloudManager _cloudManager;
        private readonly IFittingRatingRepository _fittingRatingRepository;
        private readonly IHearingModel _hearingModel;
        private readonly ICrossPlatformPermissions _crossPlatformPermissions;
        private readonly ITracker _tracker;
        private readonly IMvxNavigationService _navigationService;
        private readonly IDirectStreamingManager _directStreamingManager;
        private readonly IBadgeManager _badgeManager;
        private readonly FenreVioPicManager _fitPicManager;
        private readonly IDroidVoipCallingPrepManager _droidVoipCallingPrepManager;
        private readonly IFirmwareUpdateManager _firmwareUpdateManager;
        private readonly IAccessorySettingsManager _accessorySettingsManager;
        private readonly IAccessoryManager _accessoryManager;
        private readonly IGNPresenter _presenter;
        private readonly IBLEManager _bleManager;
        private readonly IAppStateManager _appStateManager;
        private readonly IMvxMessenger _messenger;

        /// <summary>
        /// Persisted per-user flag recording that the FitPic learning item was tapped; it reads
        /// false until first set and feeds the FitPic badge count in UpdateFitPicBadgeCount.
        /// </summary>
        private bool DidSelectPersonalLearningFitPic
        {
            get { return _persistenceManager.GetUserSettingAsBool("settings.didtappersonallearningfitpic", false); }
            set { _persistenceManager.SetUserSetting("settings.didtappersonallearningfitpic", value); }
        }

        /// <summary>
        /// Image resource names used as ImageSource on the menu items below; the strings are passed
        /// through unchanged to the item view models.
        /// </summary>
        private static class ImageSourceNames
        {
            public const string MyCyvezo_HearingAidUsageMenuTitle = "menu_usage_s";
            public const string MyCyvezo_HearingAidFindMyHearingAidMenuTitle = "menu_finder_s";
            public const string MyCyvezo_HearingAidPairNewHiMenuTitle = "menu_hearing_aid_s";

            public const string MyCyvezo_HearingAidProfileMenuTitle = "";
            public const string MyCyvezo_TapControl = "tap_control_menu";

            public const string MyCyvezo_LearningAppMenuTitle = "menu_manual_s";
            public const string MyCyvezo_LearningHearingAidMenuTitle = "menu_hearingaid_s";
            public const string MyCyvezo_LearningIntroductionMenuTitle = "";
            public const string MyCyvezo_LearningGuidingTipsMenuTitle = "menu_guiding_tips_s";

            public const string MyCyvezo_AshaGuide = "menu_audiostream_s";
            public const string MyCyvezo_MfiGuide = "menu_mfi_s";
            public const string MyCyvezo_LearningFitPic = "fit_pic_learning_menu_icon";

            public const string MyCyvezo_UpdatesBondedHearingAids = "menu_unpair_s";
            public const string MyCyvezo_UpdatesBondedHearingAidsAlert = "menu_about_s";
            public const string MyCyvezo_UpdatesRequestNewFittingMenuTitle = "menu_request_s";
            public const string MyCyvezo_UpdatesHearingAidUpdatesMenuTitle = "menu_hearingaidupdate_s";
            public const string MyCyvezo_Updates_FirmwareUpdatesMenuTitle = "menu_firmupdate_s";

            public const string MyCyvezo_ActivateMyCyvezoMenuTitle = "menu_activate_s";

            public const string MyCyvezo_FittingRating = "menu_ros_fitting_s";

            public const string MyCyvezo_LiveAssit = "icon_live_support";

            public const string MyCyvezoAccessorySpouseMic = "accessory_multimic_menu";
            public const string MyCyvezoAccessoryStreamer = "accessory_tvstreamer_menu";
        }

        /// <summary>
        /// Resolved from the IoC container in the constructor rather than injected; ViewAppearing
        /// and ShowMfi2Dialog use it to decide whether the MFi2 dialog is due and to record that it
        /// was shown.
        /// </summary>
        private Mfi2Checker _mfi2Checker;
        private MenuViewModel _menu;
        /// <summary>
        /// SetProperty raises the change notification, so assigning a freshly built root menu makes
        /// the bound view redraw the whole list.
        /// </summary>
        public MenuViewModel Menu
        {
            get => _menu;
            private set => SetProperty(ref _menu, value);
        }

        /// <summary>
        /// These items are kept after each rebuild so badge updates that finish asynchronously, or
        /// that run outside a rebuild, can be applied to the instance currently in the menu.
        /// </summary>
        private MenuItemViewModel _findMyHearingAidMenuItem;
        private MenuItemViewModel _directAudioStreamingMenuItem;
        private MenuItemViewModel _liveAssistanceChecklistMenuItem;
        private CommandMenuItemViewModel _fitPicMenuItem;

        /// <summary>
        /// Hearing system whose Left and Right instruments are observed; it is set by
        /// AttachToHearingSystem and read by the display and charging checks, so those checks need
        /// it to be non-null.
        /// </summary>
        private IHearingSystem _hearingSystem;

        private readonly ICommand _startConsentFlowCommand;
        /// <summary>
        /// Static, so its value is shared by every instance; it gates the consent command and is
        /// set when the activation item is built, cleared during StartConsentFlow and set again
        /// when that flow ends.
        /// </summary>
        private static bool _isConsentRequired;
        private bool isDisposed;

        public HeaderViewModel Header { get; set; }
        public MainViewModel MainViewModel { get; set; }

        /// <summary>
        /// Set when a remote firmware update completes and consumed on the next view appearance
        /// that decides to show the MFi2 dialog.
        /// </summary>
        private bool _firmwareWasApplied;
        /// <summary>
        /// Holds the messenger subscription for find-my-hearing-aid requests so DetachEventHandlers
        /// can dispose it; it is null while the view is not shown.
        /// </summary>
        private IDisposable _findMyHearingsRequestedSubscription;

        /// <summary>
        /// The dependencies checked with ArgumentNullException are required. Tracker, presenter,
        /// BLE manager, messenger, VoIP prep manager and direct streaming manager are stored as
        /// given and may be null; the optional trailing parameters default to null.
        /// </summary>
        public PersonalViewModel(IHearingModel hearingModel, IConsentManager consentManager, IPersistenceManager persistenceManager, ICloudManager cloudManager, IFittingRatingRepository fittingRatingRepository,
                               ICrossPlatformPermissions crossPlatformPermissions, IBadgeManager badgeManager, FenreVioPicManager fitPicManager, ITracker tracker, IMvxNavigationService navigationService, IFirmwareUpdateManager firmwareUpdateManager,
                               IAccessorySettingsManager accessorySettingsManager, IAccessoryManager accessoryManager, IGNPresenter presenter, IBLEManager bleManager, IAppStateManager appStateManager, IMvxMessenger messenger = null,
                               IDroidVoipCallingPrepManager droidVoipCallingPrepManager = null, IDirectStreamingManager directStreamingManager = null
        )
        {
            _hearingModel = hearingModel ?? throw new ArgumentNullException(nameof(hearingModel));
            _consentManager = consentManager ?? throw new ArgumentNullException(nameof(consentManager));
            _persistenceManager = persistenceManager ?? throw new ArgumentNullException(nameof(persistenceManager));
            _cloudManager = cloudManager ?? throw new ArgumentNullException(nameof(cloudManager));
            _fittingRatingRepository = fittingRatingRepository ?? throw new ArgumentNullException(nameof(fittingRatingRepository));
            _crossPlatformPermissions = crossPlatformPermissions ?? throw new ArgumentNullException(nameof(crossPlatformPermissions));
            _badgeManager = badgeManager ?? throw new ArgumentNullException(nameof(badgeManager));
            _fitPicManager = fitPicManager ?? throw new ArgumentNullException(nameof(fitPicManager));
            _droidVoipCallingPrepManager = droidVoipCallingPrepManager;
            _tracker = tracker;
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
            _firmwareUpdateManager = firmwareUpdateManager ?? throw new ArgumentNullException(nameof(firmwareUpdateManager));
            _accessorySettingsManager = accessorySettingsManager ?? throw new ArgumentNullException(nameof(accessorySettingsManager));
            _accessoryManager = accessoryManager ?? throw new ArgumentNullException(nameof(accessoryManager));
            _presenter = presenter;
            _bleManager = bleManager;
            _appStateManager = appStateManager ?? throw new ArgumentNullException(nameof(appStateManager));
            _messenger = messenger;
            _mfi2Checker = Mvx.IoCProvider.Resolve<Mfi2Checker>();
            _directStreamingManager =  directStreamingManager;

            // The command's can-execute delegate reads the static consent flag, so the activation
            // item is enabled only while that flag is true.
            _startConsentFlowCommand = new MvxCommand(
                async () => { await StartConsentFlow(); },
                CanStartConsentFlow);

            // Attaching here sets _hearingSystem before any menu is built, which the display
            // checks rely on, and starts listening to State and charging changes of both
            // instruments.
            AttachToHearingSystem(hearingModel.CurrentHearingSystem);
            _hearingModel.CurrentHearingSystemChanged += CurrentHearingSystemChanged;

            Header = HeaderViewModelFactory.CreateHeader(new StringsIds("MyBrandnameHearingAidMenuTitleProfile"), ColorStyles.Light);

            // Subscriptions made here mirror part of AttachEventHandlers; because that method
            // detaches before attaching, each handler is registered once after the first
            // appearance instead of twice.
            _fittingRatingRepository.FittingRatingSubmitted += RemoveFittingRatingMenu;

            _crossPlatformPermissions.OnLocationPermissionsChanged += OnLocationPermissionsChanged;
            _crossPlatformPermissions.OnPermissionChanged += OnPermissionChanged;

            _firmwareUpdateManager.FirmwareUpdateManagerStateChanged += FirmwareUpdateManager_FirmwareUpdateManagerStateChanged;
            _accessoryManager.DeviceRenamed += AccessoryManager_DeviceRenamed;
            _accessoryManager.DeviceDeleted += AccessoryManager_DeviceDeleted;

            _appStateManager.AppStateConfirmed += OnAppStateChanged;
        }
        
        private static readonly ILogger logger = LogProvider.LogManager.GetLogger<PersonalViewModel>();
        private void OnAppStateChanged(object sender, AppStateChangedEventArgs e)
        {
            if (e.New.IsAppActive)
            {
                if (e.New.IsAppFocused)
                {
                }
            }
        }

        /// <summary>
        /// A rename changes an accessory item's text and its place in the name-sorted list, so the
        /// menu is rebuilt.
        /// </summary>
        private void AccessoryManager_DeviceRenamed(object sender, IAccessoryDevice device)
        {
            UpdateMenu();
        }

        /// <summary>
        /// Rebuilding drops the deleted accessory's item; if none remain, the accessory group is
        /// left out.
        /// </summary>
        private void AccessoryManager_DeviceDeleted(object sender, Guid deviceUuid)
        {
            UpdateMenu();
        }

        /// <summary>
        /// Only RfuCompleted sets the flag; other states leave it as it is, so a completed update
        /// still counts until ViewAppearing consumes it.
        /// </summary>
        private void FirmwareUpdateManager_FirmwareUpdateManagerStateChanged(FirmwareUpdateManagerState firmwareUpdateManagerState)
        {
            if (firmwareUpdateManagerState == FirmwareUpdateManagerState.RfuCompleted)
            {
                _firmwareWasApplied = true;
            }
        }

        /// <summary>
        /// Any permission change refreshes only the live-assistance badge, because that badge
        /// depends on camera, microphone and calling permissions.
        /// </summary>
        private void OnPermissionChanged(object sender, PermissionChangedEventArgs e)
        {
            UpdateLiveAssistanceCheckListMenuItem();
        }

        /// <summary>
        /// Order on appearance: re-register handlers, rebuild the menu, refresh the live-assistance
        /// badge, then handle the MFi2 dialog.
        /// </summary>
        public override void ViewAppearing()
        {
            base.ViewAppearing();

            AttachEventHandlers();

            UpdateMenu();

            UpdateLiveAssistanceCheckListMenuItem();

            // Example: an RFU completes and the flag becomes true. On the next appearance, if the
            // checker says the dialog is due, the flag is cleared and the dialog is shown. If the
            // checker says no, the flag stays set and the check repeats on later appearances.
            if (_firmwareWasApplied)
            {
                if (_mfi2Checker.ShouldShowMfi2Dialog())
                {
                    _firmwareWasApplied = false;
                    ShowMfi2Dialog();
                }
            }
            else
            {
                // With no firmware applied, the current MFi2 state is stored as the baseline that
                // later checks compare against.
                _mfi2Checker.PersistCurrentMfi2State();
            }
        }

        /// <summary>
        /// Removing the handlers here stops menu rebuilds and find-request navigation while the
        /// screen is not visible.
        /// </summary>
        public override void ViewDisappeared()
        {
            base.ViewDisappeared();
            DetachEventHandlers();
        }

        /// <summary>
        /// Detaches first, then re-registers every handler and re-attaches to the current hearing
        /// system, which may have changed while the view was hidden. It then replays queued find
        /// requests. Because of the early await, the caller's synchronous work resumes after the
        /// subscription is made.
        /// </summary>
        private async Task AttachEventHandlers()
        {
            // Removing one registration of each handler before adding it again keeps repeated
            // appearances from stacking duplicate handlers.
            DetachEventHandlers();
            
            _hearingModel.CurrentHearingSystemChanged += CurrentHearingSystemChanged;
            AttachToHearingSystem(_hearingModel.CurrentHearingSystem);
            

            _fittingRatingRepository.FittingRatingSubmitted += RemoveFittingRatingMenu;
            _crossPlatformPermissions.OnLocationPermissionsChanged += OnLocationPermissionsChanged;
            _crossPlatformPermissions.OnPermissionChanged += OnPermissionChanged;

            _badgeManager.TotalChanged += UpdateMenu_EventHandler;
            _cloudManager.Consent.CloudAvailabilityChanged += UpdateMenu_EventHandler;
            _cloudManager.Register.AppRegisteredInCloud += UpdateMenu_EventHandler;
            _cloudManager.Register.PropertyChanged += UpdateMenu_EventHandler;
            _cloudManager.FR.RemoteFineTuningRatingsModelChanged += UpdateMenu_EventHandler;
            DemoModeHelper.IsInDemoModeChanged += UpdateMenu_EventHandler;
            _fitPicManager.FlowNavigationEvents.DidUpdateFitInfo += UpdateMenu_EventHandler;
            _accessoryManager.DeviceRenamed += AccessoryManager_DeviceRenamed;
            _accessoryManager.DeviceDeleted += AccessoryManager_DeviceDeleted;

            _appStateManager.AppStateConfirmed += OnAppStateChanged;

            if (_directStreamingManager != null)
            {
                _directStreamingManager.DirectAudioStreamingMenuItemPreconditionsChanged += UpdateMenu;
            }

            // A find request received while the view is shown navigates to the finder screen; it
            // is delivered on the main thread because it drives navigation.
            _findMyHearingsRequestedSubscription = _messenger.SubscribeOnMainThread<FindMyHearingAidsRequestedMessage>(
                (message) =>
                {
                    _navigationService.Navigate<FinderViewModel>();
                });

            // Requests that arrived while the view was away are taken out of the queue and
            // published again. The subscription above must exist first, or these republished
            // messages would have no receiver.
            var findMyHearingsMessages = await ActionQueue.Instance.GetAndClearMessages<FindMyHearingAidsRequestedMessage>();

            foreach (var message in findMyHearingsMessages)
            {
                _messenger.Publish(message);
            }
        }

        /// <summary>
        /// Undoes AttachEventHandlers, including detaching from the instruments of the current
        /// hearing system.
        /// </summary>
        private void DetachEventHandlers()
        {
            _hearingModel.CurrentHearingSystemChanged -= CurrentHearingSystemChanged;
            DetachFromHearingSystem(_hearingSystem);

            _fittingRatingRepository.FittingRatingSubmitted -= RemoveFittingRatingMenu;
            _crossPlatformPermissions.OnLocationPermissionsChanged -= OnLocationPermissionsChanged;
            _crossPlatformPermissions.OnPermissionChanged -= OnPermissionChanged;

            _badgeManager.TotalChanged -= UpdateMenu_EventHandler;
            _cloudManager.Consent.CloudAvailabilityChanged -= UpdateMenu_EventHandler;
            _cloudManager.Register.AppRegisteredInCloud -= UpdateMenu_EventHandler;
            _cloudManager.Register.PropertyChanged -= UpdateMenu_EventHandler;
            _cloudManager.FR.RemoteFineTuningRatingsModelChanged -= UpdateMenu_EventHandler;
            DemoModeHelper.IsInDemoModeChanged -= UpdateMenu_EventHandler;
            _fitPicManager.FlowNavigationEvents.DidUpdateFitInfo -= UpdateMenu_EventHandler;
            _accessoryManager.DeviceRenamed -= AccessoryManager_DeviceRenamed;
            _accessoryManager.DeviceDeleted -= AccessoryManager_DeviceDeleted;

            _appStateManager.AppStateConfirmed -= OnAppStateChanged;
            
            if (_directStreamingManager != null)
            {
                _directStreamingManager.DirectAudioStreamingMenuItemPreconditionsChanged -= UpdateMenu;
            }

            // Disposing ends the messenger subscription; clearing the field makes a second detach
            // a no-op.
            _findMyHearingsRequestedSubscription?.Dispose();
            _findMyHearingsRequestedSubscription = null;
        }

        /// <summary>
        /// First menu setup. Cloud events are only hooked when the cloud is not disabled. The
        /// direct-streaming hook here is a lambda, a separate delegate from the UpdateMenu method
        /// group that Attach and Detach add and remove.
        /// </summary>
        public void InitMenu()
        {
            if (!HearingInstrumentCheckerData.CloudDisabled)
            {
                _cloudManager.Consent.CloudAvailabilityChanged += UpdateMenu_EventHandler;
                _cloudManager.Register.AppRegisteredInCloud += UpdateMenu_EventHandler;
                _cloudManager.Register.PropertyChanged += UpdateMenu_EventHandler;
                _cloudManager.FR.RemoteFineTuningRatingsModelChanged += UpdateMenu_EventHandler;
            }

            DemoModeHelper.IsInDemoModeChanged += UpdateMenu_EventHandler;
            _badgeManager.TotalChanged += UpdateMenu_EventHandler;
            _fitPicManager.FlowNavigationEvents.DidUpdateFitInfo += UpdateMenu_EventHandler;

            if (_directStreamingManager != null)
            {
                _directStreamingManager.DirectAudioStreamingMenuItemPreconditionsChanged += (sender, e) => { UpdateMenu(); };
            }

            Parameters.ViewModel = this;

            UpdateMenu();
        }

        /// <summary>
        /// Adapts events with EventArgs signatures to the parameterless rebuild.
        /// </summary>
        private void UpdateMenu_EventHandler(object sender, EventArgs e)
        {
            UpdateMenu();
        }

        /// <summary>
        /// Rebuilds everything from current state; nothing from the previous menu is reused except
        /// items held in fields.
        /// </summary>
        public void UpdateMenu()
        {
            Menu = CreateRootMenu();
        }

        /// <summary>
        /// Adapts the bool-argument precondition event of the direct streaming manager to a full
        /// rebuild.
        /// </summary>
        private void UpdateMenu(object sender, bool args)
        {
            UpdateMenu();
        }

        /// <summary>
        /// Group order is fixed: hearing aid, accessories, learning, assist. The hearing aid and
        /// learning groups are always added; the accessory and assist groups are added only when
        /// they have at least one item.
        /// </summary>
        private MenuViewModel CreateRootMenu()
        {
            var hearingAidGroup = CreateHearingAidMenuItemGroup();
            var accessoryGroup = CreatePairedAccessoriesMenuItemGroup();
            var learningGroup = CreateLearningItemGroup();
            var assistGroup = CreateCyvezoAssistMenuItemGroup();
            
            var root = new MenuViewModel(_tracker, _navigationService)
            {
                Groups = new ObservableCollection<MenuItemGroupViewModel>()
            };

            root.Groups.Add(hearingAidGroup);
            if (ShouldDisplayAccessoryItems() && accessoryGroup.Items.Any())
            {
                root.Groups.Add(accessoryGroup);
            }
            root.Groups.Add(learningGroup);
            if (assistGroup.Items.Any())
            {
                root.Groups.Add(assistGroup);
            }

            return root;
        }

        /// <summary>
        /// One item per stored accessory, sorted by name. Each item starts with its badge hidden,
        /// and the badge is resolved in the background after the group is returned.
        /// </summary>
        private MenuItemGroupViewModel CreatePairedAccessoriesMenuItemGroup()
        {
            ObservableCollection<MenuSimpleItemViewModel> items = new ObservableCollection<MenuSimpleItemViewModel>();
            IList<IAccessoryDevice> accessories = _accessoryManager.StoredDevices().OrderBy(d => d.Name).ToList();
            foreach (IAccessoryDevice accessory in accessories)
            {
                FirmwareUpdatePackageData packageData = FirmwareHelper.GetFirmwareUpdate(accessory);
                CommandMenuItemViewModel menuItem = CreatePairedAccessoryMenuItem(accessory, packageData);
                items.Add(menuItem);
                
                // The badge task is not awaited, so the menu appears at once and the badge updates
                // when the pairing check finishes.
                UpdateBadgeForPairedAccessory(menuItem, accessory, packageData != null)
                    .FireAndForgetSafeAsync();
            }

            MenuItemGroupViewModel menuItemGroupViewModel = new MenuItemGroupViewModel { HeaderText = new StringsIds("MyCyvezoSectionHeaderAccessories"), Items = items };
            return menuItemGroupViewModel;
        }

        /// <summary>
        /// Badge decision in priority order: demo mode hides it; an available firmware update shows
        /// it; otherwise it is shown only when the accessory is not magic-paired with the current
        /// hearing system.
        /// </summary>
        private async Task UpdateBadgeForPairedAccessory(CommandMenuItemViewModel menuItem, IAccessoryDevice accessory, bool hasUpdate)
        {
            if (DemoModeHelper.IsInDemoMode)
            {
                menuItem.ShowBadge = false;
                return;
            }

            if (hasUpdate)
            {
                logger.Trace("Firmware update available, show badge for paired accessory {0}", accessory.UUID);
                menuItem.ShowBadge = true;
                return;
            }
            
            // A non-empty bonded-devices cache allows a synchronous answer; a null or empty cache
            // falls back to the asynchronous check.
            bool hasBondedDevicesCache = accessory.BondedDevicesCache != null && accessory.BondedDevicesCache.Any();
            bool isMagicPaired = false;
            
            if (hasBondedDevicesCache)
            {
                isMagicPaired = MagicPairingHelper.IsAccessoryMagicPairedInCache(accessory, _hearingSystem);
            }
            else
            {
                // The asynchronous check returns a tuple; only its second element is used as the
                // paired result.
                isMagicPaired = (await MagicPairingHelper.IsAccessoryMagicPaired(accessory, _hearingSystem)).Item2;
            }
            
            if (!isMagicPaired)
            {
                logger.Trace("Not magically paired, show badge for paired accessory {0}", accessory.UUID);
                menuItem.ShowBadge = true;
                return;
            }
            
            logger.Trace("Do not show badge for paired accessory {0}", accessory.UUID);
            menuItem.ShowBadge = false;
        }

        /// <summary>
        /// The settings flow parameter is captured when the menu is built, so it holds the firmware
        /// versions known at that moment until the next rebuild.
        /// </summary>
        private CommandMenuItemViewModel CreatePairedAccessoryMenuItem(IAccessoryDevice accessory, FirmwareUpdatePackageData packageData)
        {
            // Without an update package the new firmware version is 0.0.0.0. The current version
            // comes from the advertisement package and is null when that package is missing.
            Version newFirmwareVersion = packageData != null ? Gandalf.Accessory.FirmwareUpdate.Helpers.FirmwareHelper.GetFirmwareVersion(packageData) : new Version(0, 0, 0, 0);
            AccessorySettingsFlowParameter flowParameter = new AccessorySettingsFlowParameter(
                null, accessory, accessory.AdvertisementPackage?.AccessoryFirmwareVersion, newFirmwareVersion);
            AccessoryType type = accessory.AccessoryType;
            return new CommandMenuItemViewModel(
              new MvxAsyncCommand(async () =>
              {
                  await _accessorySettingsManager.Start(flowParameter);
              }))
            {
                // MultiMic accessories get their own icon; every other accessory type shares the
                // streamer icon. The text is built with a null key and the accessory's stored
                // name.
                ImageSource = type == AccessoryType.MultiMic ? ImageSourceNames.MyCyvezoAccessorySpouseMic : ImageSourceNames.MyCyvezoAccessoryStreamer,
                Badge = BadgeViewModel.CreateDefaultInteraction("!"),
                ShowBadge = false,
                Text = new StringsIds(null, accessory.Name)
            };
        }

        /// <summary>
        /// The find-my-hearing-aid item is always present; the tap control item is conditional.
        /// </summary>
        private MenuItemGroupViewModel CreateHearingAidMenuItemGroup()
        {
            MenuItemGroupViewModel hearingAidGroup = new MenuItemGroupViewModel()
            {
                HeaderText = new StringsIds("MyCyvezoSectionHeaderHearingAid"),
                Items = new ObservableCollection<MenuSimpleItemViewModel>(),
            };

            _findMyHearingAidMenuItem = new MenuItemViewModel(typeof(FinderViewModel))
            {
                Text = new StringsIds("MyCyvezoHearingAidMenuTitleFindMyHearingAid"),
                ImageSource = ImageSourceNames.MyCyvezo_HearingAidFindMyHearingAidMenuTitle,
                Badge = BadgeViewModel.CreateDefaultInteraction("!")
            };
            hearingAidGroup.Items.Add(_findMyHearingAidMenuItem);
            // Not awaited: the badge is set when the location permission check completes, possibly
            // after the group has been returned.
            UpdateFindMyHearingAidMenuItem();
            
            // Demo mode always shows tap control; otherwise at least one paired instrument must
            // offer the answer-calls or change-program tap feature.
            if (ShouldDisplayTapControlSettingsMenuItem())
            {
                hearingAidGroup.Items.Add(new MenuItemViewModel(typeof(TapControlViewModel))
                {
                    Text = new StringsIds("TapControlFeature"),
                    ImageSource = ImageSourceNames.MyCyvezo_TapControl,
                });
            }

            return hearingAidGroup;
        }

        /// <summary>
        /// The app help and nudging tips items are always present; direct streaming, the iPhone
        /// guide and FitPic are added in that order when their checks pass.
        /// </summary>
        private MenuItemGroupViewModel CreateLearningItemGroup()
        {
            var learningGroup = new MenuItemGroupViewModel
            {
                HeaderText = new StringsIds("MyCyvezoSectionHeaderLearning"),
                Items = new ObservableCollection<MenuSimpleItemViewModel>
                {
                    new MenuItemViewModel(typeof(HelpViewModel))
                    {
                        Text = new StringsIds("MyCyvezoLearningMenuTitleApp"),
                        ImageSource = ImageSourceNames.MyCyvezo_LearningAppMenuTitle,
                        AccessoryType = MenuItemAccessoryType.NavigationArrow
                    },

                    new MenuItemViewModel(typeof(Gandalf.ViewModels.Nudging.NudgingArchiveViewModel))
                    {
                        Text = new StringsIds("MyMenuNudgingTipsText"),
                        ImageSource = ImageSourceNames.MyCyvezo_LearningGuidingTipsMenuTitle,
                        AccessoryType = MenuItemAccessoryType.NavigationArrow
                    }
                }
            };

            if (ShouldDisplayDirectAudioStreamingMenuItem())
            {
                _directAudioStreamingMenuItem = CreateDirectAudioStreamingMenuItem();
                learningGroup.Items.Add(_directAudioStreamingMenuItem);
                // The direct-streaming badge is created with the item, and its visibility comes
                // from the badge manager total, for example a total of 0 hides it and 2 shows it.
                UpdateDirectAudioStreamingBadgeVisibility();
            }

            if (ShouldDisplayMfiGuideMenuItem())
            {
                learningGroup.Items.Add(CreateMfiGuideMenuItem());
            }

            if (ShouldDisplayFitPicMenuItem())
            {
                _fitPicMenuItem = CreateFitPicMenuItem();
                learningGroup.Items.Add(_fitPicMenuItem);
            }

            return learningGroup;
        }

        /// <summary>
        /// FitPic needs all three: the manager allows it, demo mode is off, and the fit guide is
        /// activated.
        /// </summary>
        private bool ShouldDisplayFitPicMenuItem()
        {
            if (!_fitPicManager.CanUseFitPic()) return false;

            if (DemoModeHelper.IsInDemoMode) return false;

            if (!_fitPicManager.IsFitGuideActivated) return false;

            return true;
        }

        /// <summary>
        /// The count is refreshed before the item is built so the badge total read in the
        /// initializer below reflects the current state.
        /// </summary>
        private CommandMenuItemViewModel CreateFitPicMenuItem()
        {
            UpdateFitPicBadgeCount();

            return new CommandMenuItemViewModel(new MvxAsyncCommand(() =>
                        {
                            // Tapping records the selection, so the recomputed count drops to 0
                            // before the FitPic flow starts.
                            DidSelectPersonalLearningFitPic = true;
                            UpdateFitPicBadgeCount();

                            return _fitPicManager.Start(FitPicFlowType.PatientFlow);

                        }))
            {
                // Example: when FitPic is shown and was never tapped, the count is 1, the total is
                // above 0 and the "!" badge is set; after a tap and a rebuild, the total is 0 and
                // the badge is null.
                Text = new StringsIds("FitPicPersonalFitPicMenuItemTitle"),
                ImageSource = ImageSourceNames.MyCyvezo_LearningFitPic,
                AccessoryType = MenuItemAccessoryType.None,
                Badge = _badgeManager.GetTotal("PersonalLearningMenuFitPicCountKey") > 0 ? BadgeViewModel.CreateDefaultInteraction("!") : null
            };
        }


        /// <summary>
        /// The count is 1 only while the item is displayable and has not been selected; otherwise
        /// it is 0, which clears the FitPic badge.
        /// </summary>
        private void UpdateFitPicBadgeCount()
        {
            int count = ShouldDisplayFitPicMenuItem() && !DidSelectPersonalLearningFitPic ? 1 : 0;
            _badgeManager.SetCount(count, "PersonalLearningMenuFitPicCountKey");
        }

        /// <summary>
        /// Returns true, so the accessory group depends only on having at least one stored
        /// accessory.
        /// </summary>
        private bool ShouldDisplayAccessoryItems()
        {
            return true;
        }

        /// <summary>
        /// The iPhone guide needs all of: not demo mode, iOS, at least one instrument paired in the
        /// app, and at least one paired at OS level.
        /// </summary>
        private bool ShouldDisplayMfiGuideMenuItem()
        {
            if (DemoModeHelper.IsInDemoMode)
            {
                return false;
            }

            if (DeviceInfo.Current.Platform != DevicePlatform.iOS)
            {
                return false;
            }

            if (!_hearingSystem.AnyPairedHearingInstruments())
            {
                return false;
            }

            // Pairing at OS level is asked of the singleton connection manager, which is separate
            // from pairing inside the app.
            if (!Mvx.IoCProvider.GetSingleton<IConnectionManager>().AnyHearingInstrumentsPairedAtOSLevel())
            {
                return false;
            }


            return true;
        }

        private bool ShouldDisplayTapControlSettingsMenuItem()
        {
            if (DemoModeHelper.IsInDemoMode)
            {
                return true;
            }

            if (_hearingSystem.GetPairedHearingInstruments().Any(i => i.AnswerCallsTapFeatureAvailable))
            {
                return true;
            }

            return _hearingSystem.GetPairedHearingInstruments().Any(i => i.ChangeProgramTapFeatureAvailable);
        }

        /// <summary>
        /// Both branches use the same text and icon and differ only in the destination view model:
        /// one for iOS 13 and above, one for earlier versions.
        /// </summary>
        private MenuItemViewModel CreateMfiGuideMenuItem()
        {
            MenuItemViewModel menuItemViewModel;
            
            if (Platform.IsIOS_13_OrAbove)
            {
                menuItemViewModel = new MenuItemViewModel(typeof(MfiGuideIos13ViewModel))
                {
                    Text = new StringsIds("MyCyvezoMenuTitleTipsForIphone"),
                    ImageSource = ImageSourceNames.MyCyvezo_MfiGuide,
                };
            }
            else
            {
                menuItemViewModel = new MenuItemViewModel(typeof(MfiGuideIos12ViewModel))
                {
                    Text = new StringsIds("MyCyvezoMenuTitleTipsForIphone"),
                    ImageSource = ImageSourceNames.MyCyvezo_MfiGuide,
                };
            }

            return menuItemViewModel;
        }

        /// <summary>
        /// With no direct streaming manager, the null-conditional gives null, which is not equal to
        /// true, so the item is hidden.
        /// </summary>
        private bool ShouldDisplayDirectAudioStreamingMenuItem()
        {
            return !DemoModeHelper.IsInDemoMode && _directStreamingManager?.IsHearingSystemSupportingStreaming() == true;
        }

        /// <summary>
        /// Callers first check ShouldDisplayDirectAudioStreamingMenuItem, which already requires a
        /// non-null manager; the guard covers calls made without that check.
        /// </summary>
        private MenuItemViewModel CreateDirectAudioStreamingMenuItem()
        {
            if (_directStreamingManager == null)
                throw new InvalidOperationException("Cannot create Direct Audio Streaming menu as the _directStreamingManager is null");

            var menuViewModelType = typeof(AshaGuideFailureViewModel);

            // Destination choice: hearing system supports streaming but the phone does not, then
            // Incompatible; both support it and the aids are bonded as ASHA, then Success; both
            // support it but not bonded, then Failure. Any other case keeps the Failure default.
            if (_directStreamingManager.IsHearingSystemSupportingStreaming() && !_directStreamingManager.IsMobileDeviceSupportingStreaming())
            {
                menuViewModelType = typeof(AshaGuideIncompatibleViewModel);
            }

            else if (_directStreamingManager.IsMobileDeviceSupportingStreaming() && _directStreamingManager.IsHearingSystemSupportingStreaming() && _directStreamingManager.IsHearingAidsBondedAsAsha())
            {
                menuViewModelType = typeof(AshaGuideSuccessViewModel);
            }

            else if (_directStreamingManager.IsMobileDeviceSupportingStreaming() && _directStreamingManager.IsHearingSystemSupportingStreaming() && !_directStreamingManager.IsHearingAidsBondedAsAsha())
            {
                menuViewModelType = typeof(AshaGuideFailureViewModel);
            }

            return new MenuItemViewModel(menuViewModelType)
            {
                Text = new StringsIds("MyCyvezoLearningMenuTitleDirectStreaming"),
                ImageSource = ImageSourceNames.MyCyvezo_AshaGuide,
                AccessoryType = MenuItemAccessoryType.NavigationArrow,
                Badge = BadgeViewModel.CreateDefaultInteraction("!")
            };
        }

        /// <summary>
        /// Requires _directAudioStreamingMenuItem to be set, which the learning group does just
        /// before calling this.
        /// </summary>
        private void UpdateDirectAudioStreamingBadgeVisibility()
        {
            int badgeCount = _badgeManager.GetTotal("DirectAudioStreamingCountKey");
            _directAudioStreamingMenuItem.ShowBadge = badgeCount > 0;
        }

        /// <summary>
        /// Builds the remote services group. Cloud items are skipped entirely when the cloud is
        /// disabled; the live-assistance items are evaluated independently of that.
        /// </summary>
        private MenuItemGroupViewModel CreateCyvezoAssistMenuItemGroup()
        {
            MenuItemGroupViewModel groupViewModel = new MenuItemGroupViewModel()
            {
                HeaderText = new StringsIds("MyBrandnameSectionHeaderAssist"),
                Items = new ObservableCollection<MenuSimpleItemViewModel>()
            };

            if (!HearingInstrumentCheckerData.CloudDisabled)
            {
                try
                {
                    CloudAvailabilityInfo cloudAvailability = CloudAvailabilityInfo.Unknown;

                    // Demo mode derives availability from test settings instead of the cloud
                    // manager: RSR disabled forces RfuOnly; both test flags off forces Hidden;
                    // otherwise Get combines the two flags, each reading true when unset.
                    if (DemoModeHelper.IsInDemoMode)
                    {
                        if (HearingInstrumentCheckerData.RSRDisabled)
                        {
                           cloudAvailability = CloudAvailabilityInfo.RfuOnly;
                        }
                        else
                        {
                            if (!_persistenceManager.GetUserSettingAsBool("testSettings.cloud.isRfuAvailable", true) &&
                                !_persistenceManager.GetUserSettingAsBool("testSettings.cloud.isRosAvailable", true))
                            {
                                cloudAvailability = CloudAvailabilityInfo.Hidden;
                            }
                            else
                            {
                                cloudAvailability = CloudAvailabilityInfo.Get(_persistenceManager.GetUserSettingAsBool("testSettings.cloud.isRfuAvailable", true),
                                                                              _persistenceManager.GetUserSettingAsBool("testSettings.cloud.isRosAvailable", true));
                            }
                        }
                    }
                    else
                    {
                        cloudAvailability = _cloudManager.Consent.CloudAvailability;
                    }

                    // The stored consent result is read as an integer and cast to ConsentResult;
                    // it only matters in the None branch below.
                    ConsentResult latestUserConsent = (ConsentResult)_persistenceManager.GetUserSettingAsInt("settings.cloud.latestUserConsent");

                    // While availability is Unknown, a single spinner item replaces every other
                    // cloud item.
                    if (cloudAvailability == CloudAvailabilityInfo.Unknown)
                    {
                        groupViewModel.Items.Add(new ActivityMenuItemViewModel
                        {
                            IsActive = true,
                            Text = new StringsIds("MyCyvezoAssistMenuTitleCheckingAvailability")
                        });

                        // After 30 seconds, the current Menu is searched for the spinner by its
                        // text, then stopped and relabelled. If a rebuild has replaced it with a
                        // known availability, no item matches and nothing changes.
                        Task.Delay(30000).ContinueWith((t) =>
                        {
                            foreach (var menuGroup in this.Menu.Groups)
                            {
                                foreach (var menu in menuGroup.Items)
                                {
                                    if (menu is ActivityMenuItemViewModel activity)
                                    {
                                        if (menu.Text.Text == Strings.MyCyvezoAssistMenuTitleCheckingAvailability)
                                        {
                                            activity.IsActive = false;
                                            activity.Text = new StringsIds("MyCyveZoCyveZoAssistNoCloud");
                                            return;
                                        }
                                    }
                                }
                            }
                        });
                    }
                    else if (cloudAvailability == CloudAvailabilityInfo.None && latestUserConsent == ConsentResult.MigratedWithoutConsent)
                    {
                        // Cloud unavailable after a migration without consent: the activation item
                        // alone is offered.
                        groupViewModel.Items.Add(CreateCloudAvailabilityNoneMenuItem());
                    }
                    else
                    {
                        // Fitting rating, request, update and firmware items can all appear
                        // together; each depends on its own availability flag.
                        if (CanRateFitting())
                        {
                            // Demo mode and real use count badges under different keys, so demo
                            // activity does not change real totals.
                            string badgePath = DemoModeHelper.IsInDemoMode ? "RftRatingDemoCountKey" : "RftRatingPushCountKey";
                            int badgeCount = _badgeManager.GetTotal(badgePath);

                            groupViewModel.Items.Add(new MenuItemViewModel(typeof(FittingRatingParentViewModel))
                            {
                                Text = new StringsIds("FPRHeader"),
                                UserDisabled = IsCharging,
                                ImageSource = ImageSourceNames.MyCyvezo_FittingRating,
                                Badge = badgeCount > 0 ? BadgeViewModel.CreateDefaultInteraction("!") : null,
                            });
                        }

                        // Request and update items need RSR enabled and ROS reported as available;
                        // a null IsRosAvailable counts as unavailable.
                        if (!HearingInstrumentCheckerData.RSRDisabled && cloudAvailability.IsRosAvailable == true)
                        {

                            // request new fitting
                            groupViewModel.Items.Add(new MenuItemViewModel(typeof(LaunchViewModel))
                            {
                                Text = new StringsIds("MyCyvezoAssistMenuTitleRequestNewFitting"),
                                ImageSource = ImageSourceNames.MyCyvezo_UpdatesRequestNewFittingMenuTitle,
                            });

                            // Two totals are summed for one badge, for example 0 + 2 = 2 gives a
                            // badge and 0 + 0 gives none.
                            int cloudUpdatesAndRequestsCount = _badgeManager.GetTotal("CloudUpdatesAndRequests") + _badgeManager.GetTotal("RftPushCountKey");

                            groupViewModel.Items.Add(new MenuItemViewModel(typeof(UpdatesAndRequestsViewModel))
                            {
                                Text = new StringsIds("MyCyvezoAssistMenuTitleSettingsAndRequests"),
                                UserDisabled = IsCharging,
                                ImageSource = ImageSourceNames.MyCyvezo_UpdatesHearingAidUpdatesMenuTitle,
                                Badge = cloudUpdatesAndRequestsCount > 0 ? BadgeViewModel.CreateDefaultInteraction("!") : null
                            });
                        }

                        // Firmware updates need RFU available, plus RFU enabled for the
                        // instruments and at least one instrument able to take an RFU; demo mode
                        // bypasses both of the latter checks.
                        if (cloudAvailability.IsRfuAvailable == true && (DemoModeHelper.IsInDemoMode || _cloudManager.Register.IsRfuEnabledForInstruments == true))
                        {
                            if (DemoModeHelper.IsInDemoMode || CanApplyRfuToAnyHearingInstrument())
                            {
                                string badgePath = DemoModeHelper.IsInDemoMode ? "RfuPushDemoCountKey" : "RfuPushCountKey";
                                int badgeCount = _badgeManager.GetTotal(badgePath);

                                // UserDisabled reflects charging at build time; it stays current
                                // because a BatteryChargingState change on either instrument
                                // triggers a rebuild.
                                groupViewModel.Items.Add(new MenuItemViewModel(typeof(RfuLaunchViewModel))
                                {
                                    Text = new StringsIds("MyCyvezoAssistMenuTitleFirmwareUpdates"),
                                    UserDisabled = IsCharging,
                                    ImageSource = ImageSourceNames.MyCyvezo_Updates_FirmwareUpdatesMenuTitle,
                                    Badge = badgeCount > 0 ? BadgeViewModel.CreateDefaultInteraction("!") : null
                                });
                            }
                        }

                        // With availability None but a different stored consent result, the
                        // activation item is appended after any items added above.
                        if (cloudAvailability == CloudAvailabilityInfo.None)
                        {
                            groupViewModel.Items.Add(CreateCloudAvailabilityNoneMenuItem());
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Any failure while building cloud items becomes a single diagnostic item
                    // carrying the exception text, which also makes the group non-empty so it is
                    // shown.
                    groupViewModel.Items.Add(new MenuSimpleItemViewModel
                    {
                        Text = new StringsIds(UITestIDs.FailedToCreateRemoteServicesMenu, $"Failed to create remote services menu: {exception}")
                    });
                }
            }

            // Because && binds tighter than ||, this reads (brand enabled and registered and not
            // demo and RFU consent given) or test mode visible. With the test setting on, the item
            // is added whatever the other values are.
            if (CommonCheckerJSON.CommonBrandData.TeleAudiologyEnabled && _cloudManager.Register.IsTeleAudiologyEnabled && (!_hearingModel.DemoMode && _cloudManager.Consent.IsRFUConsentGiven) || _persistenceManager.GetUserSettingAsBool("testSettings.la.testModeVisible"))
            {
                // live assistance
                UpdateLiveAssistanceCheckListMenuItem();
                // The call above creates the item before its first await, so it is set here; the
                // badge follows once the permission checks finish.
                groupViewModel.Items.Add(_liveAssistanceChecklistMenuItem);
            }

            // Test mode adds a second live-assistance entry that goes straight to the live
            // assistance screen with IsLooping set in its bundle.
            if (_persistenceManager.GetUserSettingAsBool("testSettings.la.testModeVisible"))
            {
                var bundle = new MvxBundle(new Dictionary<string, string>() { { "IsLooping", "true" } });
                var liveAssistance = new MenuItemViewModel(typeof(LiveAssistanceViewModel), bundle)
                {
                    Text = new StringsIds("LiveAssistanceFeatureNameHeader"),
                    ImageSource = "icon_live_support"
                };

                groupViewModel.Items.Add(liveAssistance);
            }

            return groupViewModel;
        }

        /// <summary>
        /// Runs as async void, so callers do not wait for it. The item is created synchronously on
        /// first use and reused across rebuilds; its badge is replaced once the permission checks
        /// finish.
        /// </summary>
        private async void UpdateLiveAssistanceCheckListMenuItem()
        {
            if (_liveAssistanceChecklistMenuItem == null)
            {
                _liveAssistanceChecklistMenuItem = new MenuItemViewModel(typeof(LiveAssistanceChecklistViewModel))
                {
                    Text = new StringsIds("LiveAssistanceFeatureNameHeader"),
                    ImageSource = "icon_live_support"
                };
            }

            // Camera and microphone must both be Granted. Any other status, not only Denied, leads
            // to a badge.
            PermissionStatus camResult = await _crossPlatformPermissions.CheckPermissionStatusAsync(GandalfPermissionEnums.Camera);
            PermissionStatus micResult = await _crossPlatformPermissions.CheckPermissionStatusAsync(GandalfPermissionEnums.Microphone);

            bool doesRequirePhoneCallingAppPermissionsOrRequireCallAccount = false;
            // Android only, and only when a VoIP prep manager exists: Android 7.1 or below needs
            // an enabled phone account; newer versions check the answer-call permission. A denied
            // full-screen intent permission also requires a badge.
            if (Platform.IsAndroid)
            {
                if (_droidVoipCallingPrepManager != null)
                {
                    if (Platform.IsAndroid_7_1_OrBelow && !_droidVoipCallingPrepManager.IsPhoneAccountEnabledOnNougat())
                    {
                        doesRequirePhoneCallingAppPermissionsOrRequireCallAccount = true;
                    }
                    else if (await _crossPlatformPermissions.CheckPermissionStatusAsync(GandalfPermissionEnums.AnswerPhoneCallSdk31AndAbove) == PermissionStatus.Denied)
                    {
                        doesRequirePhoneCallingAppPermissionsOrRequireCallAccount = true;
                    }
                }

                if (await _crossPlatformPermissions.CheckPermissionStatusAsync(GandalfPermissionEnums.FullScreenIntentPermission) == PermissionStatus.Denied)
                {
                    doesRequirePhoneCallingAppPermissionsOrRequireCallAccount = true;
                }
            }

            // Example: camera Granted and microphone Denied gives the "!" badge; both Granted on
            // iOS gives null, removing the badge.
            BadgeViewModel badge = (camResult != PermissionStatus.Granted || micResult != PermissionStatus.Granted) || doesRequirePhoneCallingAppPermissionsOrRequireCallAccount
                ? BadgeViewModel.CreateDefaultInteraction("!") : null;

            if (_liveAssistanceChecklistMenuItem == null)
            {
                _liveAssistanceChecklistMenuItem = new MenuItemViewModel(typeof(LiveAssistanceChecklistViewModel))
                {
                    Text = new StringsIds("LiveAssistanceFeatureNameHeader"),
                    ImageSource = "icon_live_support",
                    Badge = badge
                };
            }
            else
            {
                _liveAssistanceChecklistMenuItem.Badge = badge;
            }
        }

        /// <summary>
        /// Binaural systems get one wording and left-only or right-only systems another; any other
        /// configuration returns before SetDidShow, so the checker does not record a showing.
        /// </summary>
        private void ShowMfi2Dialog()
        {
            StringsIds title, message;
            
            if (IsHearingSystemBinaural())
            {
                title = new StringsIds("MFi2AvailableAlertTitle");
                message = new StringsIds("MFi2AvailableAlertBodyText");
            }
            else if (IsHearingSystemMonaural())
            {
                title = new StringsIds("MFi2AvailableAlertTitleMonorual");
                message = new StringsIds("MFi2AvailableAlertBodyTextMonorual");
            }
            else
            {
                return;
            }

            DialogViewModel.ShowDialog(title, message, float.NaN, DialogPlacement.NotSet, null, false, null, true, new IconViewModel{IconName = "handsfree", NormalColor = PelnoDor.Empty}, GNOrientation.Horizontal, null, false);
            
            _mfi2Checker.SetDidShow();
        }

        /// <summary>
        /// Compares against the current hearing system in the hearing model, which can differ from
        /// _hearingSystem only between a change event and its handler.
        /// </summary>
        private bool IsHearingSystemBinaural()
        {
            return _hearingModel.CurrentHearingSystem.Configuration == HearingSystemConfiguration.Binaural;
        }

        private bool IsHearingSystemMonaural()
        {
            return _hearingModel.CurrentHearingSystem.Configuration == HearingSystemConfiguration.Left ||
                _hearingModel.CurrentHearingSystem.Configuration == HearingSystemConfiguration.Right;
        }

        /// <summary>
        /// Building this item sets the static consent flag to true, which enables the shared
        /// consent command. Its badge shows when the brand-name badge total is above 0.
        /// </summary>
        private CommandMenuItemViewModel CreateCloudAvailabilityNoneMenuItem()
        {
            int badgeFormerBrandnameCount = _badgeManager.GetMyBrandNameTotal();
            var menuItem = new CommandMenuItemViewModel(_startConsentFlowCommand)
            {
                Text = new StringsIds("MyCyveZoActivateCyveZoAssist"),
                ImageSource = ImageSourceNames.MyCyvezo_ActivateMyCyvezoMenuTitle,
            };
            menuItem.Badge = badgeFormerBrandnameCount > 0 ? BadgeViewModel.CreateDefaultInteraction("!") : null;
            _isConsentRequired = true;
            return menuItem;
        }

        /// <summary>
        /// True if any paired instrument is charging; with no paired instruments the result is
        /// false.
        /// </summary>
        private bool GetSystemChargingState()
        {
            bool totalCharging = false;
            foreach (var hi in _hearingSystem.GetPairedHearingInstruments())
            {
                totalCharging |= hi.BatteryChargingState == HIBatteryChargingState.Charging;
            }
            return totalCharging;
        }

        /// <summary>
        /// Disabled RSR rules out rating. Demo mode depends only on the test flags, false when they
        /// combine to None. Otherwise a None availability gives false and the repository decides
        /// the rest.
        /// </summary>
        private bool CanRateFitting()
        {
            if (HearingInstrumentCheckerData.RSRDisabled)
            {
                return false;
            }
            if (_hearingModel.DemoMode)
            {
                var cloudAvailability = CloudAvailabilityInfo.Get(_persistenceManager.GetUserSettingAsBool("testSettings.cloud.isRfuAvailable", true),
                                                                  _persistenceManager.GetUserSettingAsBool("testSettings.cloud.isRosAvailable", true));
                if (cloudAvailability == CloudAvailabilityInfo.None)
                {
                    return false;
                }

                return true;
            }

            if (_cloudManager.Consent.CloudAvailability == CloudAvailabilityInfo.None)
            {
                return false;
            }

            return _fittingRatingRepository.CanRateFitting;
        }

        /// <summary>
        /// Outside demo mode, a submitted rating triggers a rebuild in which CanRateFitting can
        /// drop the rating item; in demo mode the menu is left as is.
        /// </summary>
        private void RemoveFittingRatingMenu(object sender, EventArgs args)
        {
            if (!_hearingModel.DemoMode)
            {
                UpdateMenu();
            }
        }

        /// <summary>
        /// Static because it reads the static flag; the flag's current value decides whether the
        /// activation command may run.
        /// </summary>
        private static bool CanStartConsentFlow()
        {
            return _isConsentRequired;
        }

        /// <summary>
        /// Clears the flag for the duration of the flow and restores it to true in finally,
        /// whatever the outcome. Errors in the fallback path re-register the app, and any exception
        /// that escapes is swallowed.
        /// </summary>
        private async Task StartConsentFlow()
        {
            try
            {
                _isConsentRequired = false;

                try
                {
                    ConsentInfo userConsent = await _consentManager.GetUserConsentStatusAsync();

                    // Mapping: ConsentRequired status leads to the phase-2 state; Unknown leads to
                    // ProvisionNeeded; a newer consent version leads to ConsentRequired; otherwise
                    // RfuPinValidationGranted is requested.
                    var isNewConsentRequired = ConsentState.RfuPinValidationGranted;
                    if (userConsent.Status == ConsentStatus.ConsentRequired)
                    {
                        isNewConsentRequired = ConsentState.CloudNotAvailablePhase2ConsentRequired;
                    }
                    else if (userConsent.Status == ConsentStatus.Unknown)
                    {
                        isNewConsentRequired = ConsentState.ProvisionNeeded;
                    }
                    else if (userConsent.IsNewVersionAvailable)
                    {
                        isNewConsentRequired = ConsentState.ConsentRequired;
                    }

                    await UpdateConsentAndRegister(isNewConsentRequired);
                }
                catch (Exception e)
                {
                    // If reading the consent status throws, the latest stored consent decides:
                    // Unknown provisions again; a migrated consent or a missing device id requests
                    // backend migration; anything else provisions.
                    try
                    {
                        var latestConsent = await _consentManager.GetLatestConsentAsync();

                        if (latestConsent.Status == ConsentStatus.Unknown)
                        {
                            await UpdateConsentAndRegister(ConsentState.ProvisionNeeded);
                        }
                        else if (latestConsent.Status == ConsentStatus.MigratedConsent || String.IsNullOrEmpty(_cloudManager.MobileDeviceId))
                        {
                            await _consentManager.RequestConsentAsync(ConsentState.BackendMigration);
                        }
                        else
                        {
                            await UpdateConsentAndRegister(ConsentState.ProvisionNeeded);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Last resort when the fallback also throws: register the app again with
                        // the current registration info.
                        await _cloudManager.RegisterAppAsync(_cloudManager.CurrentRegistrationInfo);
                    }
                }
            }
            catch (Exception exc)
            {
            }
            finally
            {
                _isConsentRequired = true;
            }
        }

        /// <summary>
        /// Only Accepted and AlreadyUpdated leave registration alone; every other result
        /// re-registers the app with the current registration info.
        /// </summary>
        private async Task UpdateConsentAndRegister(ConsentState state = ConsentState.ProvisionNeeded)
        {
            ConsentResult result = await _consentManager.RequestConsentAsync(state);

            switch (result)
            {
                case ConsentResult.Accepted:
                case ConsentResult.AlreadyUpdated:
                    break;
                default:
                    await _cloudManager.RegisterAppAsync(_cloudManager.CurrentRegistrationInfo);
                    break;
            }
        }

        /// <summary>
        /// Does nothing until the hearing-aid group has created the item. The badge appears when
        /// always-on location is not Granted or accuracy is reduced; for example Granted with
        /// reduced accuracy still shows it.
        /// </summary>
        private async Task UpdateFindMyHearingAidMenuItem()
        {
            if (_findMyHearingAidMenuItem != null)
            {
                PermissionStatus permissionState = await _crossPlatformPermissions.CheckPermissionStatusAsync(GandalfPermissionEnums.LocationAlways);
                _findMyHearingAidMenuItem.ShowBadge = (permissionState != PermissionStatus.Granted || _crossPlatformPermissions.Accuracy == LocationAccuracy.ReducedAccuracy);
            }
        }

        /// <summary>
        /// Not awaited; the badge updates once the location check completes.
        /// </summary>
        private void OnLocationPermissionsChanged(object sender, PermissionsChangedEventArgs e)
        {
            UpdateFindMyHearingAidMenuItem();
        }

        /// <summary>
        /// A changed event that reports the same reference is ignored. Otherwise listeners move
        /// from the old system's instruments to the new one's before the menu is rebuilt against
        /// the new system.
        /// </summary>
        private void CurrentHearingSystemChanged(IHearingSystem oldHearingSystem, IHearingSystem newHearingSystem)
        {
            if (oldHearingSystem != newHearingSystem)
            {
                DetachFromHearingSystem(oldHearingSystem);
                AttachToHearingSystem(newHearingSystem);
                
                UpdateMenu();
            }
        }

        /// <summary>
        /// Assumes a non-null system whose Left and Right instruments exist, since both are
        /// subscribed without checks. Raising all properties lets bindings re-read values that
        /// depend on the new system.
        /// </summary>
        private void AttachToHearingSystem(IHearingSystem newHearingSystem)
        {
            _hearingSystem = newHearingSystem;
            _hearingSystem.Left.PropertyChanged += HiPropertyChangedAsync;
            _hearingSystem.Right.PropertyChanged += HiPropertyChangedAsync;
            
            RaiseAllPropertiesChanged();
        }

        /// <summary>
        /// Null is allowed here, so detaching before any system was attached does nothing.
        /// </summary>
        private void DetachFromHearingSystem(IHearingSystem oldHearingSystem)
        {
            if (oldHearingSystem != null)
            {
                oldHearingSystem.Left.PropertyChanged -= HiPropertyChangedAsync;
                oldHearingSystem.Right.PropertyChanged -= HiPropertyChangedAsync;
            }
        }

        /// <summary>
        /// Only State and BatteryChargingState changes rebuild the menu, which refreshes
        /// charging-based disabling and RFU eligibility; other property changes are ignored.
        /// </summary>
        private void HiPropertyChangedAsync(object sender, PropertyChangedEventArgs e)
        {
            if (sender is IHearingInstrument)
            {
                switch (e.PropertyName)
                {
                    case "State":
                    case "BatteryChargingState":
                        UpdateMenu();
                        break;
                }
            }
        }

        /// <summary>
        /// Returns at the first paired instrument that has RFU enabled or can take an RFU
        /// regardless of that flag; no paired instruments gives false.
        /// </summary>
        private bool CanApplyRfuToAnyHearingInstrument()
        {
            foreach (var hi in _hearingSystem.GetPairedHearingInstruments())
            {
                if (hi.IsRFUEnabled || FirmwareUpdateChecker.CanApplyRfuRegardlessOfRfuFlag(hi))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Recomputed on every read, so each menu build sees the charging state at that moment.
        /// </summary>
        private bool IsCharging { get { return GetSystemChargingState(); } }
    }
}
