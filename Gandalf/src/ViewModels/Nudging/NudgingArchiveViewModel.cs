/*
 * Presents an archive of nudging tips as a menu grouped by tip category, and defines the argument
 * and button models used by nudging dialogs. The view model loads functional and then motivational
 * tips from the nudging manager into NudgeMessages, dropping tips that are not configured, not
 * featured, or tied to an active Satisfy setting. The menu is rebuilt from that list, with cloud
 * availability deciding whether the MyMenu group appears. Changes to the hearing system, its
 * configuration, an instrument's Satisfy flag, or a completed nudge reset clear and reload the
 * list before the menu is rebuilt. Cloud availability and demo-mode changes only rebuild the menu
 * from the current list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using Gandalf.Classes;
using Gandalf.Helpers;
using Gandalf.Helpers.Nudging;
using Gandalf.Nudging;
using Gandalf.Services;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Factories;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Persistence;
using CyveZo.App.BLE;
using CyveZo.App.Cloud;
using CyveZo.App.Common;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.Gandalf.Extensions;
using CyveZo.App.Tracking.Gandalf.Enums;

namespace Gandalf.ViewModels.Nudging
{
    public class NudgingArchiveViewModel : MvvmCross.ViewModels.MvxViewModel
    {
        bool _satisfyActivated;
        readonly INudgingManager _nudgingManager;
        readonly IPersistenceManager _persistenceManager;
        readonly IHearingModel _hearingModel;
        readonly IFeatureFilterHelper _filterHelper;
        private IHearingInstrument _bestHi;
        IHearingSystem _hearingSystem;
        readonly ICloudManager _cloudManager;
        readonly IMvxNavigationService _navigationService;
        readonly ITracker _tracker;
        /// <summary>
        /// Static, so it is shared by every instance; once the first-time dialog has been shown in
        /// this process, its command reports CanExecute false for all later archive views.
        /// </summary>
        static int _count;
        StringsIds _title;
        MenuViewModel _menu;

        private static readonly ILogger logger = LogProvider.LogManager.GetLogger<NudgingArchiveViewModel>();

        public MvxCommand OnFirstTimeArchiveCommand { get; private set; }

        public MvxCommand<MenuItemNudgeViewModel> OnItemClickedCommand { get; private set; }

        public bool SatisfyActivated
        {
            get => _satisfyActivated;
            set
            {
                // SetProperty returns true only when the value actually changes, so repeated
                // assignments of the same value are not logged.
                if (SetProperty (ref _satisfyActivated, value, nameof (SatisfyActivated)))
                {
                    logger.Debug("SatisfyActivated = {0}", value);
                }
            }
        }

        public HeaderViewModel HeaderControl { get; set; }

        /// <summary>
        /// Maps a tip group to its localized header key; a group not listed in the switch gets a
        /// default StringsIds.
        /// </summary>
        StringsIds GetHeader(GuidingTipGroup category)
        {
            StringsIds value = new StringsIds(); 
            
            switch (category)
            {
                case GuidingTipGroup.Program:
                    value = new StringsIds("GuidingTipsHeader1");
                    break;
                case GuidingTipGroup.QuickButtons:
                    value = new StringsIds("GuidingTipsHeader2");
                    break;
                case GuidingTipGroup.SoundEnhancer:
                    value = new StringsIds("GuidingTipsHeader3");
                    break;
                case GuidingTipGroup.MyMenu:
                    value = new StringsIds("GuidingTipsHeader4");
                    break;
                case GuidingTipGroup.GeneralHIInfo:
                    value = new StringsIds("GuidingTipsHeader5");
                    break;
            }

            return value;
        }

        public StringsIds Title
        {
            get => _title;
            set
            {
                SetProperty(ref _title, value);
            }
        }

        public MenuViewModel Menu
        {
            get { return _menu; }
            private set
            {
                SetProperty(ref _menu, value);
            }
        }

        /// <summary>
        /// Read from persisted user settings on every access and cast from the stored int, so there
        /// is no cached value to keep in sync.
        /// </summary>
        public NudgingLevel NudgingLevel => (NudgingLevel)_persistenceManager.GetUserSettingAsInt("settings.nudging.level");

        public MainViewModel Main { get; set; }

        /// <summary>
        /// Working list of tips that passed the filter in SetupNudgeArchive; both the group headers
        /// and the items are derived from it in list order.
        /// </summary>
        public ObservableCollection<NudgingArchiveMessageViewModel> NudgeMessages { get; set; } = new ObservableCollection<NudgingArchiveMessageViewModel>();

        public ObservableCollection<MenuItemGroupViewModel> Groups { get; set; } = new ObservableCollection<MenuItemGroupViewModel>();

        public NudgingArchiveViewModel(IPersistenceManager persistenceManager, IHearingModel hearingModel, INudgingManager nudgingManager, IFeatureFilterHelper filterHelper, ICloudManager cloudManager, IMvxNavigationService navigationService, ITracker tracker)
        {
            _persistenceManager = persistenceManager ?? throw new ArgumentNullException(nameof(persistenceManager));
            _hearingModel = hearingModel ?? throw new ArgumentNullException(nameof(hearingModel));
            _nudgingManager = nudgingManager ?? throw new ArgumentNullException(nameof(nudgingManager));
            _filterHelper = filterHelper ?? throw new ArgumentNullException(nameof(filterHelper));
            _cloudManager = cloudManager ?? throw new ArgumentNullException(nameof(cloudManager));
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
            _tracker = tracker ?? throw new ArgumentNullException(nameof(tracker));

            // Cloud and demo-mode changes affect only whether the MyMenu group is shown, so their
            // handlers rebuild the menu without reloading tips.
            _cloudManager.Consent.CloudAvailabilityChanged += CloudAvailabilityChanged;
            DemoModeHelper.IsInDemoModeChanged += IsInDemoModeChanged;

            _hearingModel.CurrentHearingSystemChanged += OnCurrentHearingSystemChanged;
            // Stores the system in _hearingSystem and hooks both instruments, so configuration and
            // Satisfy changes trigger a reload; ViewDestroy detaches from this stored instance.
            AttachToHearingSystem(_hearingModel.CurrentHearingSystem);
            SetSatisfy(_hearingModel.CurrentHearingSystem);

            Title = new StringsIds("MyMenuNudgingTipsText");
            HeaderControl = HeaderViewModelFactory.CreateHeader(Title, ColorStyles.Light)
                                                  .AddButton(new StringsIds(), new MvxCommand(GoBack), Alignment.Left);

            // Gives the header's first button the back-arrow icon, since that button was added
            // with an empty text.
            HeaderControl.ButtonList.FirstOrDefault().Icon.IconName = "icon_arrow_back_m";
            
            // CanExecute depends on the static _count, so the dialog is offered only until it has
            // been shown once.
            OnFirstTimeArchiveCommand = new MvxCommand(OnFirstTimeArchive, OnFirstTimeArchiveCanExecute);
            OnItemClickedCommand = new MvxCommand<MenuItemNudgeViewModel>(Close);

            // Functional tips are loaded before motivational ones, and that order carries through
            // to the groups and items. SatisfyActivated has already been set from the hearing
            // system above, so Satisfy tips are filtered on this first load as well.
            SetupNudgeArchive(_nudgingManager.NudgeFunctionalInfo);
            SetupNudgeArchive(_nudgingManager.NudgeMotivationallInfo);

            // Subscribed after the initial load, so only later resets trigger a reload.
            _nudgingManager.NudgeResetCompleted += NudgesResetCompleted;

            _tracker.NavigationEvent().NavigatedTo(CyveZo.App.Tracking.Gandalf.Events.ViewType.NudgingArchive);
        }

        /// <summary>
        /// Handlers are removed when the view is destroyed for good, and again in the finalizer.
        /// The hearing model, cloud consent and the static demo-mode event keep references to this
        /// instance, so the finalizer cannot run while those subscriptions remain.
        /// </summary>
        public override void ViewDestroy(bool viewFinishing = true)
        {
            if (viewFinishing)
            {
                _cloudManager.Consent.CloudAvailabilityChanged -= CloudAvailabilityChanged;
                DemoModeHelper.IsInDemoModeChanged -= IsInDemoModeChanged;
                _hearingModel.CurrentHearingSystemChanged -= OnCurrentHearingSystemChanged;
                DetachFromHearingSystem(_hearingSystem);
                _nudgingManager.NudgeResetCompleted -= NudgesResetCompleted;
            }
            base.ViewDestroy(viewFinishing);
        }
        ~NudgingArchiveViewModel()
        {
            _cloudManager.Consent.CloudAvailabilityChanged -= CloudAvailabilityChanged;
            DemoModeHelper.IsInDemoModeChanged -= IsInDemoModeChanged;

            DetachFromHearingSystem(_hearingModel.CurrentHearingSystem);
            _hearingModel.CurrentHearingSystemChanged -= OnCurrentHearingSystemChanged;

            _nudgingManager.NudgeResetCompleted -= NudgesResetCompleted;
        }

        void SetSatisfy(IHearingSystem hearingSystem)
        {
            // The instrument with the best available state decides the Satisfy flag; if it is not
            // in use, the flag is forced to true, which hides every tip with Satisfy == 1.
            _bestHi = hearingSystem.GetHearingInstrumentWithBestAvailableState();
            if (_bestHi.InUse)
            {
                SatisfyActivated = _bestHi.SatisfyActivated;
            }
            else
            {
                SatisfyActivated = true;
            }
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();
            // Runs on every appearance; after the first dialog, _count is non-zero and CanExecute
            // returns false for this and every later instance.
            OnFirstTimeArchiveCommand.Execute();
        }

        /// <summary>
        /// async void because it is bound to an MvxCommand action; the close call is awaited but
        /// its result is not observed.
        /// </summary>
        private async void GoBack()
        {
            await _navigationService.Close(this);
        }

        /// <summary>
        /// The constructor loads the tips but does not build the menu, so Menu stays null until
        /// this is called or a reload or cloud/demo event rebuilds it.
        /// </summary>
        public void InitMenu()
        {
            UpdateMenu();
        }

        void UpdateMenu()
        {
            Menu = CreateRootMenu();
        }

        /// <summary>
        /// Appends to NudgeMessages without clearing it, so a reload must clear the list first, as
        /// ResetNugingMessages does. For example, a tip with Satisfy 1 is skipped while
        /// SatisfyActivated is true; with SatisfyActivated false, Configured true and the filter
        /// helper approving it, it is added.
        /// </summary>
        void SetupNudgeArchive(ObservableCollection<NudgeInformation> list)
        {
            foreach (var item in list)
            {
                // A tip is dropped if it is unconfigured, whatever its Satisfy value, or if it is
                // a Satisfy tip while the Satisfy flag is on.
                if((item.Satisfy == 1 && SatisfyActivated) || !item.Configured)
                {
                    // Not relevant
                    logger.Trace("Remove {0}", item.NudgeKeyHeader);
                }
                else
                {
                    // Configured tips also need the feature filter's approval; rejected ones are
                    // skipped without logging.
                    if (_filterHelper.IsItemFeatured(item))
                    {
                        NudgeMessages.Add(new NudgingArchiveMessageViewModel()
                        {
                            NudgeInfo = item,
                            NudingHeader = new LabelViewModel()
                            {
                                Text = new StringsIds(item.NudgeKeyHeader)
                            }
                        });
                    }
                }
            }
        }

        MenuViewModel CreateRootMenu()
        {
            // A fresh MenuViewModel is created on every rebuild, and the Menu setter raises a
            // change notification so bindings pick up the new groups.
            return new MenuViewModel(_tracker, _navigationService) { Groups = GenerateHeaderCells() };
        }

        ObservableCollection<MenuItemGroupViewModel> GenerateHeaderCells()
        {
            ObservableCollection<MenuItemGroupViewModel> listItems = new ObservableCollection<MenuItemGroupViewModel>();
            List<GuidingTipGroup> listItem = new List<GuidingTipGroup>();

            CloudAvailabilityInfo rosStatus;

            // Precedence: a cloud-disabled checker flag hides cloud content first; demo mode then
            // uses test settings; otherwise the live consent availability is used.
            if (HearingInstrumentCheckerJSON.HearingInstrumentCheckerData.CloudDisabled)
            {
                rosStatus = CloudAvailabilityInfo.Hidden;
            }
            else if (DemoModeHelper.IsInDemoMode)
            {
                // Both test flags default to true when unset, so demo mode shows cloud content
                // unless a flag is explicitly turned off.
                var isRosAvailable = _persistenceManager.GetUserSettingAsBool("testSettings.cloud.isRosAvailable", true);
                var isRfuAvailable = _persistenceManager.GetUserSettingAsBool("testSettings.cloud.isRfuAvailable", true);

                if (!isRosAvailable && !isRfuAvailable)
                {
                    rosStatus = CloudAvailabilityInfo.Hidden;
                }
                else
                {
                    // Get takes the RFU flag first and the ROS flag second, the reverse of the
                    // order in which they are read above.
                    rosStatus = CloudAvailabilityInfo.Get(isRfuAvailable, isRosAvailable);
                }
            }
            else
            {
                rosStatus = _cloudManager.Consent.CloudAvailability;
            }

            // Collects distinct groups in the order of their first tip. For example, tips grouped
            // Program, MyMenu, Program, SoundEnhancer with a hidden cloud status yield groups
            // Program and SoundEnhancer.
            foreach (var nudgeMessages in NudgeMessages)
            {
                // Do not show group in MyMenu if ROS disagreed
                if (!listItem.Contains(nudgeMessages.NudgeInfo.GuidingTipGroup))
                {
                    if (nudgeMessages.NudgeInfo.GuidingTipGroup == GuidingTipGroup.MyMenu)
                    {
                        // Do not show if cloud agreement is missing,
                        if (nudgeMessages.NudgeInfo.GuidingTipGroup == GuidingTipGroup.MyMenu && (rosStatus.IsHidden ?? true))
                        {
                            continue;
                        }
                    }
                    listItem.Add(nudgeMessages.NudgeInfo.GuidingTipGroup);
                }
            }

            // One menu group per collected group, each holding every tip of that group in
            // NudgeMessages order.
            foreach (var headerItem in listItem)
            {
                listItems.Add(new MenuItemGroupViewModel
                {
                    HeaderText = GetHeader(headerItem),
                    Items = GenerateItemCells(headerItem, rosStatus),
                });
            }

            return listItems;
        }

        /// <summary>
        /// Filters NudgeMessages by group on each call, so building all groups scans the list once
        /// per group.
        /// </summary>
        ObservableCollection<MenuSimpleItemViewModel> GenerateItemCells(GuidingTipGroup headerIndex, CloudAvailabilityInfo rosStatus)
        {
            var listItems = new ObservableCollection<MenuSimpleItemViewModel>();

            foreach (var nudgeMessages in NudgeMessages)
            {
                if (headerIndex == nudgeMessages.NudgeInfo.GuidingTipGroup)
                {
                    listItems.Add(NudgeItem(nudgeMessages.NudgeInfo));
                }
            }
            return listItems;
        }

        MenuItemNudgeViewModel NudgeItem(NudgeInformation item)
        {
            // Each menu item keeps its NudgeInformation in NudingItem, which Close passes to the
            // nudging manager when the item is clicked.
            var standardNudgeMenuItem = new MenuItemNudgeViewModel(typeof(NudgingArchiveViewModel), Parameters.ViewModel)
            {
                Text = new StringsIds(item.NudgeKeyHeader),
                NudingItem = item,
            };
            return standardNudgeMenuItem;
        }

        void OnFirstTimeArchive()
        {
            var okButton = DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("NudgingArchiveDialogConfirm"));

            // Shows a single-button informational dialog; the OK button comes from the
            // default-button factory with its own settings.
            DialogViewModel.ShowDialog(new StringsIds("NudgingArchiveDialogHeader"), new StringsIds("NudgingArchiveDialogText"), new List<DialogButtonViewModel> { okButton }, UITestIDs.DialogBoxNotification);

            // Incremented after showing, which turns CanExecute false from here on.
            _count ++;
        }

        bool OnFirstTimeArchiveCanExecute()
        {
            return _count == 0;
        }

        /// <summary>
        /// Bound to item clicks: asks the nudging manager to show the selected tip from the
        /// archive, then sets its tab to 0.
        /// </summary>
        public void Close(MenuItemNudgeViewModel selectedItem)
        {
            _nudgingManager.ShowFromArchiveNudgeItem(selectedItem.NudingItem, true);
            _nudgingManager.NudgingDoneSetTab(0);
        }

        /// <summary>
        /// Only the cloud status changed, so the existing tip list is reused and only the groups
        /// are rebuilt.
        /// </summary>
        void CloudAvailabilityChanged(object sender, EventArgs e)
        {
            UpdateMenu();
        }

        void IsInDemoModeChanged(object sender, EventArgs e)
        {
            UpdateMenu();
        }

        private void OnCurrentHearingSystemChanged(IHearingSystem oldHearingSystem, IHearingSystem newHearingSystem)
        {
            // Reloading nudging messages
            DetachFromHearingSystem(oldHearingSystem);
            AttachToHearingSystem(newHearingSystem);
            SetSatisfy(newHearingSystem);
            ResetNugingMessages();
        }

        private void AttachToHearingSystem(IHearingSystem newHearingSystem)
        {
            // The stored instance is the one ViewDestroy detaches, so it must be replaced here on
            // every system change.
            _hearingSystem = newHearingSystem;
            _hearingSystem.Left.PropertyChanged += OnHearingModelPropertyChanged;
            _hearingSystem.Right.PropertyChanged += OnHearingModelPropertyChanged;
            _hearingSystem.HearingSystemConfigurationChanged += OnHearingSystemConfigurationChanged;
        }

        private void DetachFromHearingSystem(IHearingSystem oldHearingSystem)
        {
            // Handlers are removed only from the instance passed in; it must be the one attached
            // earlier for the subscriptions to be released.
            oldHearingSystem.Left.PropertyChanged -= OnHearingModelPropertyChanged;
            oldHearingSystem.Right.PropertyChanged -= OnHearingModelPropertyChanged;
            oldHearingSystem.HearingSystemConfigurationChanged -= OnHearingSystemConfigurationChanged;
        }

        private void OnHearingSystemConfigurationChanged(HearingSystemConfiguration hearingSystemConfiguration)
        {
            // NoChange is ignored; any other configuration change recomputes the Satisfy flag from
            // the best instrument and reloads the tips.
            if (hearingSystemConfiguration != HearingSystemConfiguration.NoChange)
            {
                SetSatisfy(_hearingSystem);
                ResetNugingMessages();
            }
        }

        void OnHearingModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The sender is the left or right instrument whose PropertyChanged fired.
            var hi = sender as IHearingInstrument;

            // Reloads only when the Satisfy property changed and its value differs from the
            // current flag; the flag then follows the instrument that raised the event, not the
            // best-instrument rule in SetSatisfy.
            if (e.PropertyName == PropertyUtility.GetPropertyName<bool>(() => hi.SatisfyActivated) && SatisfyActivated != hi.SatisfyActivated)
            {
                SatisfyActivated = hi.SatisfyActivated;
                ResetNugingMessages();
            }
        }

        void NudgesResetCompleted(object sender, EventArgs e)
        {
            ResetNugingMessages();
        }

        void ResetNugingMessages()
        {
            // Clearing first is required because SetupNudgeArchive only appends; the reload keeps
            // the functional-then-motivational order before rebuilding the menu.
            NudgeMessages.Clear();

            SetupNudgeArchive(_nudgingManager.NudgeFunctionalInfo);
            SetupNudgeArchive(_nudgingManager.NudgeMotivationallInfo);

            UpdateMenu();
        }
    }

    /// <summary>
    /// Carries the look and content of a nudging dialog, keyed by a Guid Id for the navigation
    /// state manager; every property starts with a dark-theme default.
    /// </summary>
    public class NudgingDialogViewModelInitArguments : Gandalf.Classes.INavigationStateManagerItem<Guid>
    {
        private const float DefaultCornerRadius = 4;
        public List<NudgingDialogButtonViewModel> Buttons { get; set; } = new List<NudgingDialogButtonViewModel>();

        public Guid Id { get; set; }
        public PelnoDor BackgroundColor { get; set; } = CreateDefaultBackgroundColor();
        public PelnoDor ButtonBackgroundColor { get; set; } = CreateDefaultButtonBackgroundColor();
        public PelnoDor ImageTintColor { get; set; } = SharedThemeManager.DarkTheme.Background3;
        public float CornerRadius { get; set; } = DefaultCornerRadius;
        public bool DisplayCloseIcon { get; set; }
        public LabelViewModel TitleViewModel { get; set; }
        public NudgeDirection NudgeDirection { get; set; }
        public LabelViewModel MessageViewModel { get; set; }
        public TipType NudgingMessageType { get; set; }
        public NudgeRectangle[] NudgeRectangles { get; set; }
        public string NudgingImage { get; set; }

        /// <summary>
        /// Resets buttons, labels, image, close icon, colours and corner radius to defaults, but
        /// leaves Id, direction, tip type, rectangles and image tint as they were.
        /// </summary>
        public void FillDefaultArguments(StringsIds title, StringsIds message, string image = null, bool displayCloseIcon = false)
        {
            Buttons = CreateDefaultButtons();
            TitleViewModel = CreateDefaultTitleViewModel(title);
            MessageViewModel = CreateDefaultMessageViewModel(message);
            NudgingImage = image;
            DisplayCloseIcon = displayCloseIcon;
            BackgroundColor = CreateDefaultBackgroundColor();
            ButtonBackgroundColor = CreateDefaultButtonBackgroundColor(); 
            CornerRadius = DefaultCornerRadius;
        }

        /// <summary>
        /// Buttons close the dialog by default; Bold only changes the font weight.
        /// </summary>
        public static NudgingDialogButtonViewModel CreateDefaultButton(StringsIds text, MvxCommand cmd, bool isCloseButton = true, bool Bold = false)
        {
            var style = SharedThemeManager.DarkTheme.FontStyles.SmartButtonActiveCenter;
            // The style is taken from the shared theme and then changed, so any theme-wide effect
            // depends on whether the style type is copied on assignment.
            style.TextColor = SharedThemeManager.DarkTheme.ElementContrast;
            if (Bold)
            {
                style.Weight = "Bold";
            }

            var initData = new NudgingDialogButtonViewModel
            {
                Label = new LabelViewModel
                {
                    Text = text,
                    FontStyle = style
                },
                Click = cmd,
                IsCloseButton = isCloseButton,
            };

            return initData;
        }

        public static LabelViewModel CreateDefaultTitleViewModel(StringsIds title)
        {
            // The title uses the centered header style with contrast colour and bold weight.
            var titleLabel = SharedThemeManager.DarkTheme.FontStyles.HeaderCenter;
            titleLabel.TextColor = SharedThemeManager.DarkTheme.ElementContrast;
            titleLabel.Weight = "Bold";

            var titleLabelViewModel = new LabelViewModel()
            {
                Text = title,
                FontStyle = titleLabel
            };

            return titleLabelViewModel;
        }

        public static LabelViewModel CreateDefaultMessageViewModel(StringsIds message)
        {
            // Same base style as the title, but the weight is not set here, so it keeps whatever
            // the theme style has.
            var messageLabel = SharedThemeManager.DarkTheme.FontStyles.HeaderCenter;
            messageLabel.TextColor = SharedThemeManager.DarkTheme.ElementContrast;

            var messageLabelViewModel = new LabelViewModel()
            {
                Text = message,
                FontStyle = messageLabel
            };

            return messageLabelViewModel;
        }

        /// <summary>
        /// A single OK button with a no-op command; because it is a close button by default,
        /// pressing it only closes the dialog.
        /// </summary>
        private static List<NudgingDialogButtonViewModel> CreateDefaultButtons()
        {
            var buttons = new List<NudgingDialogButtonViewModel>
            {
                CreateDefaultButton(new StringsIds("ConsentPopupButtonOK"), new MvxCommand(() => { }))
            };
            return buttons;
        }

        private static PelnoDor CreateDefaultBackgroundColor()
        {
            // Default colours come from the dark theme at call time, so FillDefaultArguments picks
            // up the theme's current values.
            return SharedThemeManager.DarkTheme.BackgroundDialog2;
        }

        private static PelnoDor CreateDefaultButtonBackgroundColor()
        {
            return SharedThemeManager.DarkTheme.BackgroundDialog3;
        }
    }

    /// <summary>
    /// Binds the generic navigation state manager to Guid keys and nudging dialog arguments; it
    /// adds no behaviour of its own.
    /// </summary>
    public class NudgingDialogViewModelStateManager : Gandalf.Classes.NavigationStateManager<Guid, NudgingDialogViewModelInitArguments>
    {
    }

    /// <summary>
    /// Dialog button with a corner radius and insets; unlike SetProperty, each setter raises
    /// PropertyChanged even when the value is unchanged.
    /// </summary>
    public class NudgingDialogButtonViewModel : ButtonViewModel
    {
        bool isCloseButton;
        /// <summary>
        /// Defaults: corner radius 4, vertical insets 5 and horizontal insets 30.
        /// </summary>
        private float cornerRadius = 4f;
        private PelnoDor borderColor = SharedThemeManager.DarkTheme.ElementDialog;
        private float topInset = 5f;
        private float bottomInset = 5f;
        private float leftInset = 30f;
        private float rightInset = 30f;

        /// <summary>
        /// Normal colour is the light-theme background; pressed is the same colour at half alpha.
        /// </summary>
        public NudgingDialogButtonViewModel()
        {
            NormalColor = SharedThemeManager.LightTheme.Background;
            PressedColor = SharedThemeManager.LightTheme.Background.WithAlpha(0.5f);
        }

        public float CornerRadius
        {
            get => this.cornerRadius;
            set
            {
                this.cornerRadius = value;
                RaisePropertyChanged(() => this.CornerRadius);
            }
        }

        public float TopInset
        {
            get => this.topInset;
            set
            {
                this.topInset = value;
                RaisePropertyChanged(() => this.TopInset);
            }
        }

        public float BottomInset
        {
            get => this.bottomInset;
            set
            {
                this.bottomInset = value;
                RaisePropertyChanged(() => this.BottomInset);
            }
        }

        public float LeftInset
        {
            get => this.leftInset;
            set
            {
                this.leftInset = value;
                RaisePropertyChanged(() => this.LeftInset);
            }
        }

        public float RightInset
        {
            get => this.rightInset;
            set
            {
                this.rightInset = value;
                RaisePropertyChanged(() => this.RightInset);
            }
        }

        /// <summary>
        /// Read by dialog code to decide whether a press also closes the dialog; the default
        /// buttons set it to true.
        /// </summary>
        public bool IsCloseButton { get => this.isCloseButton;
            set
            {
                this.isCloseButton = value;
                RaisePropertyChanged(() => this.IsCloseButton);
            }
        }
    }
}
