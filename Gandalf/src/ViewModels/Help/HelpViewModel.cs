/*
 * Builds the grouped content of a help screen as an observable list of groups, each holding a
 * header label, an icon and a list of items with a title, body text and either an image or a
 * video. The constructor subscribes to the hearing model, to the current hearing system and its
 * left and right instruments, and to the cloud manager. Each of those events ends in Reload, which
 * empties the groups and runs InitHelpItems again, so the list follows the current device, feature
 * and cloud state. InitHelpItems picks which groups appear from feature checks, checker data, the
 * charging manager, consent state and the demo-mode flag, and takes most item lists from the
 * GetValid… helpers. A tap on a group stores it in a singleton state manager under a new Guid,
 * then navigates to a pager view model that is handed only that Guid.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using CyveZo.App.BLE.XPlatform.RemoteCommunication;
using CyveZo.App.Cloud;
using CyveZo.App.Model;
using Persistence;
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.Gandalf.Events;
using CyveZo.App.Tracking.Gandalf.Extensions;
using CyveZo.XPlatform.RemoteCommunication.Domain;
using CyveZo.App.Common;
using System.ComponentModel;
using System.Collections.Generic;
using CyveZo.App.Tracking.Gandalf.Events.AfterSalesEvents;
using Gandalf.Classes;
using Gandalf.Managers;
using MvvmCross.Navigation;
using CyveZo.App.Tracking.Gandalf;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Factories;
using Gandalf.Brands;
using Gandalf.Managers.AIAssistantManager;
using MvvmCross;

namespace Gandalf.ViewModels.Help
{
    /// <summary>
    /// The view binds HelpGroups for its content, HeaderControl for the top bar and
    /// ItemClickedCommand for taps on a group; everything else here exists to keep HelpGroups in
    /// step with the device and cloud state.
    /// </summary>
    public class HelpViewModel : MvxViewModel
    {
        /// <summary>
        /// Backing field for CollectionViewBackGroundColor; nothing in this class assigns it except
        /// that property, so it keeps its default value until a caller or binding sets it.
        /// </summary>
        private PelnoDor collectionViewBackGroundColor;
        private IHearingModel _hearingModel;
        /// <summary>
        /// The hearing system whose events are currently subscribed; it is assigned only in
        /// AttachToHearingSystem and is read by IsMonoraul.
        /// </summary>
        private CyveZo.App.Model.IHearingSystem _hearingSystem;
        /// <summary>
        /// Read when the status items are built, so BatteryChargingSupported at the time of each
        /// build decides whether the battery items appear.
        /// </summary>
        private IChargingManager _chargingManager;
        /// <summary>
        /// Execute is called on every InitHelpItems run, so each Reload uses whatever what's-new
        /// entries the use case returns at that moment.
        /// </summary>
        private readonly IGetWhatsNewUseCase GetWhatsNewUseCase;
        private readonly IAppInfo _appInfo;
        private readonly IPersistenceManager _persistenceManager;
        private readonly ITracker _tracker;
        private readonly IMvxNavigationService _navigationService;

        /// <summary>
        /// The view binds this collection. Reload clears and refills the same collection, so
        /// bindings receive the collection-change notifications and then a property change for
        /// HelpGroups.
        /// </summary>
        public ObservableCollection<HelpGroupsViewModel> HelpGroups { get; set; }
        /// <summary>
        /// Created in the constructor and wired to HandleTap, which receives the tapped group as
        /// its argument.
        /// </summary>
        public MvxCommand<HelpGroupsViewModel> ItemClickedCommand { get; private set; }

        private StringsIds _Title;
        public StringsIds Title
        {
            get => _Title;

            set
            {
                // Equals comparison means assigning an equal StringsIds raises no notification;
                // the constructor sets Title once, before it is used to build the header.
                if (!value.Equals(_Title))
                {
                    _Title = value;
                    RaisePropertyChanged(() => Title);
                }
            }
        }

        /// <summary>
        /// Cached copy of an instrument's SatisfyActivated flag; InitHelpItems adds the
        /// quick-buttons group only while this is false.
        /// </summary>
        private bool satisfyActivated;
        public HeaderViewModel HeaderControl { get; set; }

        /// <summary>
        /// True only for LeftOnly or RightOnly; it reads _hearingSystem, so it reflects the system
        /// most recently passed to AttachToHearingSystem.
        /// </summary>
        public bool IsMonoraul => _hearingSystem.Configuration == HearingSystemConfiguration.LeftOnly
                || _hearingSystem.Configuration == HearingSystemConfiguration.RightOnly;
        /// <summary>
        /// The setter raises a change on every assignment, even when the value is the same;
        /// OnHearingModelPropertyChanged compares before assigning, while SetSatisfy assigns
        /// without comparing.
        /// </summary>
        public bool SatisfyActivated
        {
            get => satisfyActivated;
            set
            {
                satisfyActivated = value;
                RaisePropertyChanged(() => SatisfyActivated);
            }
        }

        public PelnoDor CollectionViewBackGroundColor
        {
            get => collectionViewBackGroundColor;
            set
            {
                if (collectionViewBackGroundColor != value)
                {
                    collectionViewBackGroundColor = value;
                    RaisePropertyChanged(() => CollectionViewBackGroundColor);
                }
            }
        }

        /// <summary>
        /// Field behind CM; it may stay null, and every use of CM in the help groups tests it for
        /// null first.
        /// </summary>
        private ICloudManager cloudMgr;
        /// <summary>
        /// Assigning through this property attaches CM_CloudAvailabilityChanged to the manager, so
        /// a change in cloud availability triggers Reload and can add or remove the ROS group.
        /// </summary>
        private ICloudManager CM
        {
            get { return cloudMgr; }
            set
            {
                if (cloudMgr != null)
                {
                    value.CloudAvailabilityChanged -= CM_CloudAvailabilityChanged;
                }

                cloudMgr = value;
                
                // A null manager is stored without subscribing; InitHelpItems and
                // GetValidROSHelpItems then skip every branch that needs CM, except the demo-mode
                // and test-setting paths.
                if (value != null)
                {
                    value.CloudAvailabilityChanged += CM_CloudAvailabilityChanged;
                }
            }
        }

        /// <summary>
        /// The three font styles come from the light theme when the object is created; all group
        /// headers use HeaderFonstyle, all item titles TitleFonstyle and all item bodies
        /// BodyFonstyle.
        /// </summary>
        private FontStyle HeaderFonstyle = SharedThemeManager.LightTheme.FontStyles.CaptionLeft;
        private FontStyle TitleFonstyle = SharedThemeManager.LightTheme.FontStyles.Title;
        private FontStyle BodyFonstyle = SharedThemeManager.LightTheme.FontStyles.SmartButtonInactive;

        /// <summary>
        /// Order matters here: HelpGroups and the command come first, then the hearing system is
        /// attached and SatisfyActivated set, then CM is assigned, and only then is InitHelpItems
        /// run, because that method reads SatisfyActivated, the current hearing system and CM.
        /// </summary>
        public HelpViewModel(
            IHearingModel hearingModel,
            IGetWhatsNewUseCase getWhatsNewUseCase,
            ICloudManager cloudManager,
            IChargingManager chargingManager,
            IAppInfo appInfo,
            IPersistenceManager persistenceManager,
            ITracker tracker,
            IMvxNavigationService navigationService)
        {
            HelpGroups = new ObservableCollection<HelpGroupsViewModel>();
            this.ItemClickedCommand = new MvxCommand<HelpGroupsViewModel>(HandleTap);
            this.GetWhatsNewUseCase = getWhatsNewUseCase;

            // hearingModel, chargingManager, appInfo and persistenceManager are rejected with
            // ArgumentNullException; hearingModel is dereferenced a few lines below, and
            // chargingManager and persistenceManager are read while the items are built.
            this._hearingModel = hearingModel ?? throw new ArgumentNullException("hearingModel");
            this._chargingManager = chargingManager ?? throw new ArgumentNullException(nameof(chargingManager));
            this._appInfo = appInfo ?? throw new ArgumentNullException(nameof(appInfo));
            this._persistenceManager = persistenceManager ?? throw new ArgumentNullException(nameof(persistenceManager));
            _navigationService = navigationService;
            
            // Attaching before the subscription to CurrentHearingSystemChanged means the first
            // system is wired directly; later systems are wired by OnCurrentHearingSystemChanged.
            AttachToHearingSystem(_hearingModel.CurrentHearingSystem);
            _hearingModel.CurrentHearingSystemChanged += OnCurrentHearingSystemChanged;
            // SatisfyActivated has to be set before InitHelpItems runs, or the first build would
            // decide the quick-buttons group from the field's default of false.
            SetSatisfy(_hearingModel.CurrentHearingSystem);

            // Goes through the CM setter so the availability event is attached before the first
            // build reads CM.
            this.CM = cloudManager;

            // First build, on the still-empty collection; every later build goes through Reload,
            // which clears it first.
            this.InitHelpItems();

            this.Title = new StringsIds("MyCyvezoLearningMenuTitleApp");
            // The header uses the Title just assigned and gets one left-aligned button with an
            // empty label whose command closes this view model.
            this.HeaderControl = HeaderViewModelFactory
                .CreateHeader(Title, ColorStyles.Light).AddButton(new StringsIds(), new MvxCommand(this.GoBack), Alignment.Left);
            // FirstOrDefault returns the back button added on the line above, and its icon name is
            // set after it is created.
            this.HeaderControl.ButtonList.FirstOrDefault().Icon.IconName = "icon_arrow_back_m";
            _tracker = tracker;
            // Records one navigation event to the help screen each time this view model is
            // constructed.
            _tracker.NavigationEvent().NavigatedTo(ViewType.HelpAndInformation);
        }

        /// <summary>
        /// async void so it fits the parameterless MvxCommand; it asks the navigation service to
        /// close this view model.
        /// </summary>
        private async void GoBack()
        {
            await this._navigationService.Close(this);
        }

        /// <summary>
        /// Unsubscribes from the old system before subscribing to the new one. If both are the same
        /// object, each handler still ends up attached once. SatisfyActivated is then recomputed
        /// for the new system before Reload, so the quick-buttons decision uses the new
        /// instruments.
        /// </summary>
        private void OnCurrentHearingSystemChanged(IHearingSystem oldHearingSystem, IHearingSystem newHearingSystem)
        {
                DetachFromHearingSystem(oldHearingSystem);
                AttachToHearingSystem(newHearingSystem);
                SetSatisfy(newHearingSystem);
                Reload();
        }

        /// <summary>
        /// Subscribes to PropertyChanged on both instruments and to the system's configuration and
        /// fitting events; DetachFromHearingSystem removes exactly these four. Attaching twice
        /// without detaching would make each event run Reload twice.
        /// </summary>
        private void AttachToHearingSystem(IHearingSystem newHearingSystem)
        {
            _hearingSystem = newHearingSystem;
            _hearingSystem.Left.PropertyChanged += OnHearingModelPropertyChanged;
            _hearingSystem.Right.PropertyChanged += OnHearingModelPropertyChanged;

            _hearingSystem.HearingSystemConfigurationChanged += OnHearingSystemConfigurationChanged;
            _hearingSystem.HearingSystemFittingChanged += OnHearingSystemFittingChanged;
        }

        /// <summary>
        /// Takes the system as a parameter instead of reading _hearingSystem, so the caller decides
        /// which system loses its handlers.
        /// </summary>
        private void DetachFromHearingSystem(IHearingSystem oldHearingSystem)
        {
            oldHearingSystem.Left.PropertyChanged -= OnHearingModelPropertyChanged;
            oldHearingSystem.Right.PropertyChanged -= OnHearingModelPropertyChanged;

            oldHearingSystem.HearingSystemConfigurationChanged -= OnHearingSystemConfigurationChanged;
            oldHearingSystem.HearingSystemFittingChanged -= OnHearingSystemFittingChanged;
        }

        /// <summary>
        /// A change to HearingSystemConfiguration.None leaves the groups as they are; any other
        /// configuration rebuilds them.
        /// </summary>
        private void OnHearingSystemConfigurationChanged(HearingSystemConfiguration hearingSystemConfiguration)
        {
            if (hearingSystemConfiguration != HearingSystemConfiguration.None)
                Reload();
        }

        /// <summary>
        /// Any fitting change rebuilds, because several groups and items depend on which features
        /// are enabled in the standard-features programs.
        /// </summary>
        private void OnHearingSystemFittingChanged()
        {
            Reload();
        }

        /// <summary>
        /// The sender is either the left or the right instrument; both update the single
        /// SatisfyActivated flag, so the last instrument to report a change decides it.
        /// </summary>
        private void OnHearingModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var hi = sender as IHearingInstrument;

            // Only a change of the SatisfyActivated property passes; the name is taken from the
            // property expression, so a rename of that property follows automatically.
            if (e.PropertyName == PropertyUtility.GetPropertyName(() => hi.SatisfyActivated))
                if (SatisfyActivated != hi.SatisfyActivated)
                {
                    // Reload runs only when the value actually differs. For example, if the cached
                    // flag is true, a report of true changes nothing, while a later report of
                    // false sets the flag and Reload adds the quick-buttons group.
                    SatisfyActivated = hi.SatisfyActivated;
                    Reload();
                }
        }

        /// <summary>
        /// Uses the instrument with the best available state. If that instrument is in use, its
        /// flag is copied; if not, the flag is forced to true, which keeps the quick-buttons group
        /// hidden.
        /// </summary>
        private void SetSatisfy(IHearingSystem hearingSystem)
        {
            var hi = hearingSystem.GetHearingInstrumentWithBestAvailableState();

            if (hi.InUse)
                SatisfyActivated = hi.SatisfyActivated;

            else
                SatisfyActivated = true;
        }


        /// <summary>
        /// Clear followed by InitHelpItems keeps the same collection instance; the extra
        /// RaisePropertyChanged informs bindings that watch the HelpGroups property rather than the
        /// collection's own events.
        /// </summary>
        private void Reload()
        {
            this.HelpGroups.Clear();
            InitHelpItems();
            this.RaisePropertyChanged(() => this.HelpGroups);
        }

        /// <summary>
        /// Only appends and never clears, so it must run on an empty collection; the constructor
        /// and Reload both make sure of this. Group order is fixed: what's new (optional),
        /// programs, status, favorites, finder, quick buttons (optional), sound enhancer, tinnitus
        /// (optional), volume and ROS (optional).
        /// </summary>
        private void InitHelpItems()
        {
            WhatsNewModel whatsNew = this.GetWhatsNewUseCase.Execute();

            // The length check counts entries before the empty-key filter below, so a what's-new
            // list whose entries all have an empty key still produces this group, with no items.
            if (whatsNew.WhatsNewItems.Length > 0)
            {
                var whatsNewItems = new ObservableCollection<HelpItemViewModel>();

                foreach (var whatsNewItem in whatsNew.WhatsNewItems)
                {
                    // An entry is kept only when both its body key and its header key are
                    // non-empty; its image name is used as given, and the icon color is
                    // PelnoDor.Empty, as for every item image here.
                    if (whatsNewItem.BodyResourceKey != "" && 
                        whatsNewItem.HeaderResourceKey != "")
                    whatsNewItems.Add(new HelpItemViewModel
                    {
                        Body = new LabelViewModel { Text = new StringsIds(whatsNewItem.BodyResourceKey), FontStyle = this.BodyFonstyle },
                        Title = new LabelViewModel { Text = new StringsIds(whatsNewItem.HeaderResourceKey), FontStyle = this.TitleFonstyle },
                        HelpImage = new IconViewModel { IconName = whatsNewItem.Image, NormalColor = PelnoDor.Empty }
                    });
                }

                // The what's-new group is added first, so when it is present it is always the top
                // group.
                HelpGroups.Add(
                    new HelpGroupsViewModel
                    {
                        Header = new LabelViewModel { Text = new StringsIds("MoreHelpSubmenuWhatsNewLabel"), FontStyle = this.HeaderFonstyle },
                        HelpIconImage = new IconViewModel { IconName = "menu_whatsnew_s", NormalColor = SharedThemeManager.LightTheme.Element },
                        HelpItems = whatsNewItems
                    });
            }

            // Program items come from GetValidProgramHelpItems: three fixed videos, plus one more
            // item when the assistant manager is enabled.
            HelpGroups.Add(new HelpGroupsViewModel
            {
                Header = new LabelViewModel { Text = new StringsIds("HelpChapterTitlePrograms"), FontStyle = this.HeaderFonstyle },
                HelpIconImage = new IconViewModel { IconName = "icon_main_default_s", NormalColor = SharedThemeManager.LightTheme.Element },
                HelpItems = GetValidProgramHelpItems(),
            });

            // Status items come from GetValidStatusHelpItems; the group holds two or five items
            // depending on charging support.
            HelpGroups.Add(new HelpGroupsViewModel
            {
                Header = new LabelViewModel { Text = new StringsIds("TabBarStatusTitle"), FontStyle = this.HeaderFonstyle },
                HelpIconImage = new IconViewModel { IconName = "icon_status_default_s", NormalColor = SharedThemeManager.LightTheme.Element },
                HelpItems = GetValidStatusHelpItems(),
            });

            // The favorites group has six fixed items and no conditions, so it looks the same on
            // every build.
            HelpGroups.Add(new HelpGroupsViewModel
            {
                Header = new LabelViewModel { Text = new StringsIds("HelpChapterTitleFavorites"), FontStyle = this.HeaderFonstyle },
                HelpIconImage = new IconViewModel { IconName = "icon_favorites_s", NormalColor = SharedThemeManager.LightTheme.Element },

                HelpItems = new ObservableCollection<HelpItemViewModel>
                            {
                                new HelpItemViewModel
                                {
                                    Body = new LabelViewModel { Text = new StringsIds("HelpFavoritesIntroText"), FontStyle = this.BodyFonstyle },
                                    Title = new LabelViewModel { Text = new StringsIds("HelpFavoritesIntroTitle"), FontStyle = this.TitleFonstyle },
                                    HelpImage = new IconViewModel { IconName = "help_program_menu_favorite", NormalColor = PelnoDor.Empty },
                                },
                                new HelpItemViewModel
                                {
                                    Body = new LabelViewModel { Text = new StringsIds("HelpFavoritesSaveViaPOText"), FontStyle = this.BodyFonstyle },
                                    Title = new LabelViewModel { Text = new StringsIds("HelpFavoritesSaveViaPOTitle"), FontStyle = this.TitleFonstyle },
                                    HelpImage = new IconViewModel { IconName = "help_save_favorite_in_program_overview", NormalColor = PelnoDor.Empty },
                                },
                                new HelpItemViewModel
                                {
                                    Body = new LabelViewModel { Text = new StringsIds("HelpFavoritesSaveViaSEText"), FontStyle = this.BodyFonstyle },
                                    Title = new LabelViewModel { Text = new StringsIds("HelpFavoritesSaveViaSETitle"), FontStyle = this.TitleFonstyle },
                                    HelpImage = new IconViewModel { IconName = "help_save_favorite_in_soundenhancer", NormalColor = PelnoDor.Empty },
                                },
                                new HelpItemViewModel
                                {
                                    Body = new LabelViewModel { Text = new StringsIds("HelpFavoritesEditNameText"), FontStyle = this.BodyFonstyle },
                                    Title = new LabelViewModel { Text = new StringsIds("HelpFavoritesEditNameTitle"), FontStyle = this.TitleFonstyle },
                                    HelpImage = new IconViewModel { IconName = "help_favorite_rename", NormalColor = PelnoDor.Empty },
                                },
                                new HelpItemViewModel
                                {
                                    Body = new LabelViewModel { Text = new StringsIds("HelpFavoritesLocationText"), FontStyle = this.BodyFonstyle },
                                    Title = new LabelViewModel { Text = new StringsIds("HelpFavoritesLocationTitle"), FontStyle = this.TitleFonstyle },
                                    HelpImage = new IconViewModel { IconName = "help_favorite_location", NormalColor = PelnoDor.Empty },
                                },
                                new HelpItemViewModel
                                {
                                    Body = new LabelViewModel { Text = new StringsIds("HelpFavoritesDetailsText"), FontStyle = this.BodyFonstyle },
                                    Title = new LabelViewModel { Text = new StringsIds("HelpFavoritesDetailsTitle"), FontStyle = this.TitleFonstyle },
                                    HelpImage = new IconViewModel { IconName = "help_favorite_summary", NormalColor = PelnoDor.Empty },
                                }
                            }
            });

            // The finder group has two fixed image items and no conditions.
            HelpGroups.Add(new HelpGroupsViewModel
            {
                Header = new LabelViewModel { Text = new StringsIds("HelpChapterTitleFinder"), FontStyle = this.HeaderFonstyle },
                HelpIconImage = new IconViewModel { IconName = "menu_finder_s", NormalColor = SharedThemeManager.LightTheme.Element },
                HelpItems = new ObservableCollection<HelpItemViewModel>
                {
                        new HelpItemViewModel
                                {
                                    Body = new LabelViewModel { Text = new StringsIds("HelpFinderMapText"), FontStyle = this.BodyFonstyle },
                                    Title = new LabelViewModel { Text = new StringsIds("HelpFinderMapTitle"), FontStyle = this.TitleFonstyle },
                                    HelpImage = new IconViewModel { IconName = "help_finder_map", NormalColor = PelnoDor.Empty },
                                },
                         new HelpItemViewModel
                                {
                                    Body = new LabelViewModel { Text = new StringsIds("HelpFinderNearbyText"), FontStyle = this.BodyFonstyle },
                                    Title = new LabelViewModel { Text = new StringsIds("HelpFinderNearbyTitle"), FontStyle = this.TitleFonstyle },
                                    HelpImage = new IconViewModel { IconName = "help_finder_sliders", NormalColor = PelnoDor.Empty
                                    },
                                }
                }
            });

            // Added only while SatisfyActivated is false; because SetSatisfy forces true when the
            // best instrument is not in use, the group is also hidden in that state.
            if (!SatisfyActivated)
                HelpGroups.Add(new HelpGroupsViewModel
                {
                    Header = new LabelViewModel { Text = new StringsIds("HelpChapterTitleQuickButtons"), FontStyle = this.HeaderFonstyle },
                    HelpIconImage = new IconViewModel { IconName = "icon_quickbuttons_s", NormalColor = SharedThemeManager.LightTheme.Element },

                    HelpItems = new ObservableCollection<HelpItemViewModel>
                            {
                                new HelpItemViewModel
                                {
                                    Body = new LabelViewModel { Text = new StringsIds("HelpQuickButtonsQBText"), FontStyle = this.BodyFonstyle },
                                    Title = new LabelViewModel { Text = new StringsIds("HelpQuickButtonsQBTitle"), FontStyle = this.TitleFonstyle },
                                    HelpVideo = new VideoViewModel { VideoName = "help_quickbuttons" },
                                }
                            }
                });


            // Sound enhancer items come from GetValidSoundEnhancerHelpItems, which always returns
            // at least intro, tones and reset.
            HelpGroups.Add(new HelpGroupsViewModel
            {
                Header = new LabelViewModel { Text = new StringsIds("HelpChapterTitleSoundEnhancer"), FontStyle = this.HeaderFonstyle },
                HelpIconImage = new IconViewModel { IconName = "icon_finetune_s", NormalColor = SharedThemeManager.LightTheme.Element },

                HelpItems = GetValidSoundEnhancerHelpItems()
            });

            // Reads _hearingModel.CurrentHearingSystem directly instead of _hearingSystem; the
            // group appears only when some standard-features program has a high-level tinnitus
            // manager feature enabled.
            if (_hearingModel.CurrentHearingSystem.AnyEnabledHighLevelTinnitusManagerFeaturesForStdFeaturesPrograms())
                HelpGroups.Add(new HelpGroupsViewModel
                {
                    Header = new LabelViewModel { Text = new StringsIds("HelpChapterTitleTSG"), FontStyle = this.HeaderFonstyle },
                    HelpIconImage = new IconViewModel { IconName = "icon_tinnitusmanager_s", NormalColor = SharedThemeManager.LightTheme.Element },

                    HelpItems = GetValidTinnitusHelpItems()
                });

            // Volume items come from GetValidVolumeHelpItems, which holds three fixed items plus
            // one when the assistant manager is enabled.
            HelpGroups.Add(new HelpGroupsViewModel
            {
                Header = new LabelViewModel { Text = new StringsIds("HelpChapterTitleVolumeControls"), FontStyle = this.HeaderFonstyle },
                HelpIconImage = new IconViewModel { IconName = "icon_volume_outlined_s", NormalColor = SharedThemeManager.LightTheme.Element },

                HelpItems = GetValidVolumeHelpItems(),
            });

            //Always show ROS if HI Checker is enabled, and rego is not disabled
            if (!HearingInstrumentCheckerJSON.HearingInstrumentCheckerData.CloudDisabled)
            {
                //Check if rego has been done, always show ROS while for demomnode
                if ((CM != null && !CM.Consent.CloudAvailability.IsHidden.GetValueOrDefault(true)) || DemoModeHelper.IsInDemoMode)
                {
                    // Reached only when checker data does not disable the cloud and either CM
                    // exists with IsHidden explicitly false or demo mode is on. A null IsHidden
                    // counts as hidden through GetValueOrDefault(true): with CM present, IsHidden
                    // null and no demo mode, the group is left out.
                    HelpGroups.Add(new HelpGroupsViewModel
                    {
                        Header = new LabelViewModel { Text = new StringsIds("HelpChapterTitleROS"), FontStyle = this.HeaderFonstyle },
                        HelpIconImage = new IconViewModel { IconName = "ros_update_s", NormalColor = SharedThemeManager.LightTheme.Element },

                        HelpItems = GetValidROSHelpItems(),
                    });
                }
            }
        }

        /// <summary>
        /// Builds the ROS items. The first four depend on RSRDisabled being false, the
        /// software-update item is always present, and the live-assistance item is conditional.
        /// Example: RSR enabled and live assistance off gives 5 items; RSR disabled and the test
        /// setting on gives 2.
        /// </summary>
        private ObservableCollection<HelpItemViewModel> GetValidROSHelpItems()
        {
            var helpItems = new ObservableCollection<HelpItemViewModel>();

            if (!HearingInstrumentCheckerJSON.HearingInstrumentCheckerData.RSRDisabled)
            {
                helpItems.Add(
                                new HelpItemViewModel
                                {
                                    Body = new LabelViewModel { Text = new StringsIds("HelpROSIntroText"), FontStyle = this.BodyFonstyle },
                                    Title = new LabelViewModel { Text = new StringsIds("HelpROSIntroTitle"), FontStyle = this.TitleFonstyle },
                                    HelpImage = new IconViewModel { IconName = "assist_intro", NormalColor = PelnoDor.Empty },
                                });

                helpItems.Add(
                                new HelpItemViewModel
                                {
                                    Body = new LabelViewModel { Text = new StringsIds("HelpROSSendRequestText"), FontStyle = this.BodyFonstyle },
                                    Title = new LabelViewModel { Text = new StringsIds("HelpROSSendRequestTitle"), FontStyle = this.TitleFonstyle },
                                    HelpImage = new IconViewModel { IconName = "assist_send_req", NormalColor = PelnoDor.Empty },
                                });

                helpItems.Add(
                                new HelpItemViewModel
                                {
                                    Body = new LabelViewModel { Text = new StringsIds("HelpROSFittingRatingText"), FontStyle = this.BodyFonstyle },
                                    Title = new LabelViewModel { Text = new StringsIds("HelpROSFittingRatingTitel"), FontStyle = this.TitleFonstyle },
                                    HelpImage = new IconViewModel { IconName = "help_rating", NormalColor = PelnoDor.Empty },
                                });

                helpItems.Add(
                                new HelpItemViewModel
                                {
                                    Body = new LabelViewModel { Text = new StringsIds("HelpROSUpdateText"), FontStyle = this.BodyFonstyle },
                                    Title = new LabelViewModel { Text = new StringsIds("HelpROSUpdateTitle"), FontStyle = this.TitleFonstyle },
                                    HelpImage = new IconViewModel { IconName = "assist_fit_update", NormalColor = PelnoDor.Empty },
                                });
            }

            // Added whatever the RSR flag is, so the ROS group is never empty whenever it is
            // shown.
            helpItems.Add(
                                new HelpItemViewModel
                                {
                                    Body = new LabelViewModel { Text = new StringsIds("HelpROSSoftwareUpdateText"), FontStyle = this.BodyFonstyle },
                                    Title = new LabelViewModel { Text = new StringsIds("HelpROSSoftwareUpdateTitle"), FontStyle = this.TitleFonstyle },
                                    HelpImage = new IconViewModel { IconName = "assist_install_update", NormalColor = PelnoDor.Empty },
                                });

            // The first branch needs the brand flag, a non-null CM, tele-audiology enabled on its
            // Register, and demo mode off. The persistence setting on the second line is enough
            // alone and skips all of those checks, including the demo-mode and null-CM checks.
            if ((CommonCheckerJSON.CommonBrandData.TeleAudiologyEnabled && CM != null && CM.Register.IsTeleAudiologyEnabled && !Gandalf.Classes.DemoModeHelper.IsInDemoMode)
                || _persistenceManager.GetUserSettingAsBool("testSettings.la.testModeVisible"))
            {
                helpItems.Add(new HelpItemViewModel
                {
                    Body = new LabelViewModel { Text = new StringsIds("HelpChapterBodyLiveAssistance"), FontStyle = this.BodyFonstyle },
                    Title = new LabelViewModel { Text = new StringsIds("MyCyvezoAssistMenuTitleLiveAssistance"), FontStyle = this.TitleFonstyle },
                    HelpImage = new IconViewModel { IconName = "live_assistance", NormalColor = PelnoDor.Empty },
                });
            }

            return helpItems;
        }



        /// <summary>
        /// Returns between three and six items. Intro and tones always come first and reset always
        /// comes last, with up to three feature-gated items between them.
        /// </summary>
        private ObservableCollection<HelpItemViewModel> GetValidSoundEnhancerHelpItems()
        {
            var helpItems = new ObservableCollection<HelpItemViewModel>();

            helpItems.Add(new HelpItemViewModel
            {
                Body = new LabelViewModel { Text = new StringsIds("HelpSoundEnhancerIntroText"), FontStyle = this.BodyFonstyle },
                Title = new LabelViewModel { Text = new StringsIds("HelpSoundEnhancerIntroTitle"), FontStyle = this.TitleFonstyle },
                HelpVideo = new VideoViewModel { VideoName = "help_sound_enhancer" },
            });

            helpItems.Add(new HelpItemViewModel
            {
                Body = new LabelViewModel { Text = new StringsIds("HelpSoundEnhancerTonesText"), FontStyle = this.BodyFonstyle },
                Title = new LabelViewModel { Text = new StringsIds("HelpSoundEnhancerTonesTitle"), FontStyle = this.TitleFonstyle },
                HelpVideo = new VideoViewModel { VideoName = "help_tones" },
            });

            // Each feature key is checked across the standard-features programs of the current
            // hearing system, and the item appears if any of those programs has the feature
            // enabled.
            if (_hearingModel.CurrentHearingSystem.IsFeatureEnabledForAnyStdFeaturesPrograms("Pnr.Mode"))
                helpItems.Add(new HelpItemViewModel
                {
                    Body = new LabelViewModel { Text = new StringsIds("HelpSoundEnhancerNoiseText"), FontStyle = this.BodyFonstyle },
                    Title = new LabelViewModel { Text = new StringsIds("HelpSoundEnhancerNoiseTitle"), FontStyle = this.TitleFonstyle },
                    HelpImage = new IconViewModel { IconName = "help_noise", NormalColor = PelnoDor.Empty },
                });

            if (_hearingModel.CurrentHearingSystem.IsFeatureEnabledForAnyStdFeaturesPrograms("Speech.Focus"))
                helpItems.Add(new HelpItemViewModel
                {
                    Body = new LabelViewModel { Text = new StringsIds("HelpSoundEnhancerSpeechText"), FontStyle = this.BodyFonstyle },
                    Title = new LabelViewModel { Text = new StringsIds("HelpSoundEnhancerSpeechTitle"), FontStyle = this.TitleFonstyle },
                    HelpImage = new IconViewModel { IconName = "help_focus", NormalColor = PelnoDor.Empty },
                });

            if (_hearingModel.CurrentHearingSystem.IsFeatureEnabledForAnyStdFeaturesPrograms("WindNoiseReduction"))
                helpItems.Add(new HelpItemViewModel
                {
                    Body = new LabelViewModel { Text = new StringsIds("HelpSoundEnhancerWindText"), FontStyle = this.BodyFonstyle },
                    Title = new LabelViewModel { Text = new StringsIds("HelpSoundEnhancerWindTitle"), FontStyle = this.TitleFonstyle },
                    HelpImage = new IconViewModel { IconName = "help_wind", NormalColor = PelnoDor.Empty },
                });

            helpItems.Add(new HelpItemViewModel
            {
                Body = new LabelViewModel { Text = new StringsIds("HelpSoundEnhancerResetText"), FontStyle = this.BodyFonstyle },
                Title = new LabelViewModel { Text = new StringsIds("HelpSoundEnhancerResetTitle"), FontStyle = this.TitleFonstyle },
                HelpImage = new IconViewModel { IconName = "help_reset", NormalColor = PelnoDor.Empty },
            });


            return helpItems;
        }

        /// <summary>
        /// Returns two connectivity items, plus battery status, charging and reboot when the
        /// charging manager reports charging support, so 2 or 5 items.
        /// </summary>
        private ObservableCollection<HelpItemViewModel> GetValidStatusHelpItems()
        {
            var helpItems = new ObservableCollection<HelpItemViewModel>();

            helpItems.Add(new HelpItemViewModel
            {
                Body = new LabelViewModel { Text = new StringsIds("HelpConnectivityOverviewText"), FontStyle = this.BodyFonstyle },
                Title = new LabelViewModel { Text = new StringsIds("HelpConnectivityOverviewTitle"), FontStyle = this.TitleFonstyle },
                HelpImage = new IconViewModel { IconName = "help_connection", NormalColor = PelnoDor.Empty },
            });

            helpItems.Add(new HelpItemViewModel
            {
                Body = new LabelViewModel { Text = new StringsIds("HelpConnectivityMissingText"), FontStyle = this.BodyFonstyle },
                Title = new LabelViewModel { Text = new StringsIds("HelpConnectivityMissingTitle"), FontStyle = this.TitleFonstyle },
                HelpImage = new IconViewModel { IconName = "help_connectionerror", NormalColor = PelnoDor.Empty },
            });

            if (_chargingManager.BatteryChargingSupported)
            {
                helpItems.Add(new HelpItemViewModel
                {
                    Body = new LabelViewModel { Text = new StringsIds("HelpBatteryOverviewText"), FontStyle = this.BodyFonstyle },
                    Title = new LabelViewModel { Text = new StringsIds("HelpBatteryOverviewTitle"), FontStyle = this.TitleFonstyle },
                    HelpVideo = new VideoViewModel { VideoName = "help_batterystatus" },
                });

                helpItems.Add(new HelpItemViewModel
                {
                    Body = new LabelViewModel { Text = new StringsIds("HelpChargeOverviewText"), FontStyle = this.BodyFonstyle },
                    Title = new LabelViewModel { Text = new StringsIds("HelpChargeOverviewTitle"), FontStyle = this.TitleFonstyle },
                    HelpVideo = new VideoViewModel { VideoName = "help_batterycharging" },
                });

                helpItems.Add(new HelpItemViewModel
                {
                    Body = new LabelViewModel { Text = new StringsIds("HelpRebootOverviewText"), FontStyle = this.BodyFonstyle },
                    Title = new LabelViewModel { Text = new StringsIds("HelpRebootOverviewTitle"), FontStyle = this.TitleFonstyle },
                    HelpImage = new IconViewModel { IconName = "help_reboot", NormalColor = PelnoDor.Empty },
                });
            }

            return helpItems;
        }

        /// <summary>
        /// The three fixed volume items are built in the collection initializer; the assistant item
        /// is appended last when enabled.
        /// </summary>
        private ObservableCollection<HelpItemViewModel> GetValidVolumeHelpItems()
        {
            var helpItems = new ObservableCollection<HelpItemViewModel>()
                        {
                            new HelpItemViewModel
                            {
                                Body = new LabelViewModel { Text = new StringsIds("HelpVolumeControlsVolumeText"), FontStyle = this.BodyFonstyle },
                                Title = new LabelViewModel { Text = new StringsIds("HelpVolumeControlsVolumeTitle"), FontStyle = this.TitleFonstyle },
                                HelpVideo = new VideoViewModel { VideoName = "help_volume" },
                            },
                            new HelpItemViewModel
                            {
                                Body = new LabelViewModel { Text = new StringsIds("HelpVolumeControlsSplitText"), FontStyle = this.BodyFonstyle },
                                Title = new LabelViewModel { Text = new StringsIds("HelpVolumeControlsSplitTitle"), FontStyle = this.TitleFonstyle },
                                HelpImage = new IconViewModel { IconName = "help_splitvolume", NormalColor = PelnoDor.Empty },
                            },
                            new HelpItemViewModel
                            {
                                Body = new LabelViewModel { Text = new StringsIds("HelpVolumeControlsMuteText"), FontStyle = this.BodyFonstyle },
                                Title = new LabelViewModel { Text = new StringsIds("HelpVolumeControlsMuteTitle"), FontStyle = this.TitleFonstyle },
                                HelpImage = new IconViewModel { IconName = "help_mute", NormalColor = PelnoDor.Empty },
                            },
                        };

            // Resolved from the MvvmCross IoC container on every call instead of being injected,
            // and IsEnabled is read each time, so every rebuild uses the current setting.
            var aiAssistantManager = Mvx.IoCProvider.Resolve<IAIAssistantManager>();
            if (aiAssistantManager.IsEnabled)
            {
                helpItems.Add(new HelpItemViewModel
                {
                    Body = new LabelViewModel { Text = new StringsIds("HelpVolumeControlsSiriText2"), FontStyle = this.BodyFonstyle },
                    Title = new LabelViewModel { Text = new StringsIds("HelpVolumeControlsSiriTitle"), FontStyle = this.TitleFonstyle },
                    HelpImage = new IconViewModel { IconName = "help_program_siri", NormalColor = PelnoDor.Empty },
                });
            }

            return helpItems;
        }


        /// <summary>
        /// Same pattern as the volume items: three fixed program videos, then the assistant item
        /// appended when the manager resolved from the container is enabled.
        /// </summary>
        private ObservableCollection<HelpItemViewModel> GetValidProgramHelpItems()
        {
            var helpItems = new ObservableCollection<HelpItemViewModel>()
                        {
                            new HelpItemViewModel
                            {
                                Body = new LabelViewModel { Text = new StringsIds("HelpProgramsCardsText"), FontStyle = this.BodyFonstyle },
                                Title = new LabelViewModel { Text = new StringsIds("HelpProgramsCardsTitle"), FontStyle = this.TitleFonstyle },
                                HelpVideo = new VideoViewModel { VideoName = "help_program_change" },
                            },
                            new HelpItemViewModel
                            {
                                Body = new LabelViewModel { Text = new StringsIds("HelpProgramsProgramOverviewText"), FontStyle = this.BodyFonstyle },
                                Title = new LabelViewModel { Text = new StringsIds("HelpProgramsProgramOverviewTitle"), FontStyle = this.TitleFonstyle },
                                HelpVideo = new VideoViewModel { VideoName = "help_program_overview" },
                            },
                            new HelpItemViewModel
                            {
                                Body = new LabelViewModel { Text = new StringsIds("HelpProgramsTopMenuText"), FontStyle = this.BodyFonstyle },
                                Title = new LabelViewModel { Text = new StringsIds("HelpProgramsTopMenuTitle"), FontStyle = this.TitleFonstyle },
                                HelpVideo = new VideoViewModel { VideoName = "help_program_top" },
                            },
                        };

            var siriManager = Mvx.IoCProvider.Resolve<IAIAssistantManager>();
            if (siriManager.IsEnabled)
            {
                helpItems.Add(new HelpItemViewModel
                {
                    Body = new LabelViewModel { Text = new StringsIds("HelpProgramsSiriProgramText2"), FontStyle = this.BodyFonstyle },
                    Title = new LabelViewModel { Text = new StringsIds("HelpProgramsSiriProgramTitle"), FontStyle = this.TitleFonstyle },
                    HelpImage = new IconViewModel { IconName = "help_program_siri", NormalColor = PelnoDor.Empty },
                });
            }

            return helpItems;
        }

        /// <summary>
        /// Called only when the tinnitus group is shown. The pitch-modulation item is always
        /// included, and the nature-sounds item depends on the Tsg.NaturalSound feature.
        /// </summary>
        private ObservableCollection<HelpItemViewModel> GetValidTinnitusHelpItems()
        {
            var helpItems = new ObservableCollection<HelpItemViewModel>();

            helpItems.Add(new HelpItemViewModel
            {
                Body = new LabelViewModel { Text = new StringsIds("HelpTSGPitchModulationText"), FontStyle = this.BodyFonstyle },
                Title = new LabelViewModel { Text = new StringsIds("HelpTSGPitchModulationTitle"), FontStyle = this.TitleFonstyle },
                HelpImage = new IconViewModel { IconName = "help_tsg", NormalColor = PelnoDor.Empty },
            });

            if (_hearingModel.CurrentHearingSystem.IsFeatureEnabledForAnyStdFeaturesPrograms("Tsg.NaturalSound"))
            {
                helpItems.Add(new HelpItemViewModel
                {
                    Body = new LabelViewModel { Text = new StringsIds("HelpTSGNatureText"), FontStyle = this.BodyFonstyle },
                    Title = new LabelViewModel { Text = new StringsIds("HelpTSGNatureTitle"), FontStyle = this.TitleFonstyle },
                    HelpImage = new IconViewModel { IconName = "help_nature_sounds", NormalColor = PelnoDor.Empty },
                });
            }

            return helpItems;
        }

        /// <summary>
        /// Invoked through ItemClickedCommand. It creates a state entry under a new Guid, gives the
        /// group a single-page footer, stores the group in that entry and navigates with only the
        /// Id, which the pager uses to find the group in the state manager.
        /// </summary>
        public async void HandleTap(HelpGroupsViewModel GroupViewModel)
        {
            // GetSingleton returns the one registered HelpViewModelStateManager, so the pager view
            // model resolving it reaches the same entry by Id.
            var helpVMArgs = Mvx.IoCProvider.GetSingleton<HelpViewModelStateManager>().StartNew(Guid.NewGuid());

            // The footer is assigned to the group object that is still held in HelpGroups, so each
            // tap on the same group replaces its footer again.
            GroupViewModel.FooterViewModel = GroupViewModel.CreateFooter(showFooterElementsForSinglePage: true);

            helpVMArgs.HelpGroup = GroupViewModel;

            await _navigationService.Navigate<HelpViewPagerViewModel, HelpViewModelInitArguments>(new HelpViewModelInitArguments
            {
                Id = helpVMArgs.Id
            });
        }

        /// <summary>
        /// Any availability change rebuilds the whole list, which lets the ROS group and the
        /// live-assistance item follow the current cloud state.
        /// </summary>
        private void CM_CloudAvailabilityChanged(object sender, EventArgs e)
        {
            Reload();
        }
    }
}
