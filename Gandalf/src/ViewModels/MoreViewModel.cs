/*
 * Builds and maintains the grouped settings menu for a "More" page, deciding which entries appear
 * from demo mode, platform, pairing state, logging flags and feature support of the current
 * hearing system. The menu is built lazily: ViewAppeared or InitMenu call UpdateMenu when no menu
 * exists, which recreates the switch view models, rebuilds every group field and lets GetGroups
 * order them into a new MenuViewModel. Switches are bridged both ways: their PropertyChanged
 * handlers write to persistence, the nudging manager or the connection configuration, and the
 * matching property setters push values back into the switches. Handlers are attached in the
 * constructor, after each rebuild and when the view appears, and detached when it disappears.
 * AttachEventHandlers detaches before attaching, so repeated calls never stack subscriptions.
 */
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Gandalf.Auracast;

namespace Gandalf.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Gandalf.Classes;

    using Microsoft.Maui.Devices;

    using EntryFlow;

    using Managers;

    using MvvmCross.Commands;

    using Persistence;

    using CyveZo.App.Model;
    using CyveZo.App.Model.PairingProvider;

    using Gandalf.Managers.AIAssistantManager;
    using static Gandalf.Extensions.PersistenceExtensions;

    using Gandalf.Accessory.Demo;
    using Gandalf.Accessory.Pairing.Interfaces;
    using MvvmCross;
    using Nudging;
    using Gandalf.Nudging;
    using CyveZo.App.Accessory.Managers;
    using CyveZo.App.Accessory.Scanning;
    using CyveZo.App.Tracking;
    using CyveZo.App.Tracking.Gandalf.Events;
    using CyveZo.App.Tracking.Gandalf.Extensions;
    using Gandalf.ViewModels.Common;
    using Gandalf.Managers.LoggingManager;
    using Gandalf.Consent.ViewModels;
    using Gandalf.FitPic;
    using Microsoft.Extensions.Logging;
    using Gandalf.FitPic.Interfaces;

    /// <summary>
    /// ViewModel for the more page
    /// </summary>
    public class MoreViewModel : MvxViewModel 
    {
        #region Private fields
        /// <summary>
        /// Null until the first UpdateMenu; ViewAppeared and InitMenu treat null as "not built
        /// yet", and RefreshMenu writes this field directly and raises the change itself.
        /// </summary>
        private MenuViewModel _menu;
        /// <summary>
        /// Most recently built groups, read by GetGroups when it assembles the menu;
        /// _groupDiagnostics is set to null when no log target is enabled, and GetGroups then
        /// leaves it out.
        /// </summary>
        private MenuItemGroupViewModel _groupApp;
        private MenuItemGroupViewModel _groupWatch;
        private MenuItemGroupViewModel _groupGeneral;
        private MenuItemGroupViewModel _groupInternal;
        private MenuItemGroupViewModel _groupSetup;
        private MenuItemGroupViewModel _groupDiagnostics;

        private readonly IPersistenceManager _persistenceManager;
        private readonly ILoggingManager _loggingManager;
        private readonly IHearingModel _hearingModel;
        private readonly IEntryFlowManager _entryFlowManager;
        private readonly IStartupManager _startupManager;
        private readonly NudgingManager _nudgingManager;
        private readonly IPairingProvider _pairingProvider;
        private readonly IAIAssistantManager _aiAssistant;
        private readonly FenreVioPicManager _fitPicManager;
        private readonly IMvxNavigationService _navigationService;
        private readonly IConnectionManagerConfiguration _connectionManagerConfiguration;
        private readonly ITracker _tracker;
        /// <summary>
        /// Used by LaunchEntryFlow to forget the current system; ShouldShowPairNewInstruments
        /// resolves its connection manager from the IoC container instead of using this field.
        /// </summary>
        private readonly IConnectionManager _connectionManager;
        private readonly IAccessoryManager _accessoryManager;
        private readonly IDemoAccessoryManager _demoAccessoryManager;
        private readonly IAccessoryPairingManager _accessoryPairingManager;
        /// <summary>
        /// Assigned only when, at construction, Auracast is supported by both instruments and demo
        /// mode is off; otherwise it stays null, which is why the AuracastIntroductory setter calls
        /// it with ?.
        /// </summary>
        private readonly IAuracastIntroductoryManager _auracastIntroductoryManager;

        /// <summary>
        /// Both commands are created once in the constructor, so every rebuilt menu item that uses
        /// them shares the same command instance.
        /// </summary>
        private readonly System.Windows.Input.ICommand _pairNewHiCommand;
        private readonly System.Windows.Input.ICommand _showFitPicDialogCommand;
        private bool _isDisposed;
        /// <summary>
        /// Last MFi optimisation state sent to the tracker; TrackMFISwitch reports only when the
        /// new value differs from this one.
        /// </summary>
        private bool _trackMFISwitch;
        /// <summary>
        /// Starts as the hearing model's DemoMode and follows it through the IsDemoMode setter.
        /// Menu decisions use both this flag and the static DemoModeHelper.IsInDemoMode, depending
        /// on the entry.
        /// </summary>
        private bool _isDemoMode;
        #endregion Private fields

        #region public properties

        /// <summary>
        /// These switch view models are replaced with new instances on every UpdateMenu, so their
        /// PropertyChanged handlers have to be attached again after each rebuild.
        /// </summary>
        public MenuItemSwitchViewModel GuidingTipsSwitch { get; private set; }
        public MenuItemSwitchViewModel AutoActivateSwitch { get; private set; }
        public MenuItemSwitchViewModel AuracastIntroductorySwitch { get; private set; }
        public MenuItemSwitchViewModel DisconnectInBackgroundSwitch { get; private set; }
        /// <summary>
        /// Read only when GetGroups runs, and only on iOS. It raises no change notification, so a
        /// new value takes effect on the next menu build.
        /// </summary>
        public bool ShowWatchSettings { get; set; }

        /// <summary>
        /// Gets the menu viewmodel
        /// </summary>
        /// <returns>the menu viewmodel</returns>
        public MenuViewModel Menu
        {
            get { return _menu; }
            private set { SetProperty(ref _menu, value); }
        }

        /// <summary>
        /// Gets and sets the header view model
        /// </summary>
        public Common.HeaderViewModel Header { get; set; }

        /// <summary>
        /// Setting the same value twice sends a single tracker event, because the tracker is called
        /// only when the stored value actually changes.
        /// </summary>
        public bool TrackMFISwitch
        {
            get { return _trackMFISwitch; }
            set
            {
                if(value != _trackMFISwitch)
                {
                    _trackMFISwitch = value;
                    _tracker.OptimizeMFIEvent().OptimizeMFIChanged(value);
                }
            }
        }

        /// <summary>
        /// Recomputed on every read from the current hearing system, and true only when both
        /// instruments report the Auracast feature.
        /// </summary>
        public bool IsAuracastSupported
        {
            get
            {
                return _hearingModel.CurrentHearingSystem.IsFeatureSupportedByBothInstruments(SupportedFeatures.Auracast);
            }
        }

        #endregion public properties

        /// <summary>
        /// Some dependencies are null-checked and others are stored as given. _isDemoMode is set
        /// before the Auracast check reads it, and the connection configuration is resolved before
        /// AttachEventHandlers subscribes to it.
        /// </summary>
        public MoreViewModel(IPersistenceManager persistenceManager,
                             IHearingModel hearingModel,
                             IEntryFlowManager entryFlowManager, 
                             IStartupManager startupManager,
                             ILoggingManager loggingManager, 
                             NudgingManager nudgingManager,
                             IPairingProvider pairingProvider,
                             IAIAssistantManager aiAssistant,
                             FenreVioPicManager fitPicManager,
                             IMvxNavigationService navigationService,
                             ITracker tracker,
                             IConnectionManager connectionManager,
                             IAccessoryManager accessoryManager,
                             IAccessoryScanManager accessoryScanManager,
                             IDemoAccessoryManager demoAccessoryManager,
                             IAccessoryPairingManager accessoryPairingManager,
                             IAuracastIntroductoryManager auracastIntroductoryManager)
        {
            _persistenceManager = persistenceManager;
            _hearingModel = hearingModel;
            _startupManager = startupManager;
            _loggingManager = loggingManager;
            _pairingProvider = pairingProvider;
            _aiAssistant = aiAssistant;
            _fitPicManager = fitPicManager ?? throw new ArgumentNullException(nameof(fitPicManager));
            _nudgingManager = nudgingManager ?? throw new ArgumentNullException(nameof(nudgingManager));
            _navigationService = navigationService;
            _tracker = tracker;
            _connectionManager = connectionManager ?? throw new ArgumentNullException(nameof(connectionManager));
            _demoAccessoryManager = demoAccessoryManager ?? throw new ArgumentNullException(nameof(demoAccessoryManager));
            _accessoryPairingManager = accessoryPairingManager ?? throw new ArgumentNullException(nameof(accessoryPairingManager));
            // Must precede the Auracast branch below, whose condition reads _isDemoMode.
            _isDemoMode = hearingModel.DemoMode;

            // Initialize Auracast only if supported and not in demo mode
            if (IsAuracastSupported && !_isDemoMode)
            {
                // Pushes the persisted Auracast value into the manager once at construction; later
                // changes reach it through the AuracastIntroductory setter.
                _auracastIntroductoryManager = auracastIntroductoryManager ?? throw new ArgumentNullException(nameof(auracastIntroductoryManager));
                // Initialize the Auracast setting
                _auracastIntroductoryManager.SetAuracastIntroductory(AuracastIntroductory);
            }

            // Resolved from the container rather than injected. It has to be set before
            // AttachEventHandlers, which subscribes to its PropertyChanged, and before
            // KeepConnection is ever read.
            _connectionManagerConfiguration = Mvx.IoCProvider.GetSingleton<IConnectionManagerConfiguration>();
            // Reports the starting demo-mode dimension; later changes are reported by the
            // IsDemoMode setter.
            SetTrackingDimension(_isDemoMode);

            Header = Gandalf.ViewModels.Common.Factories.HeaderViewModelFactory.CreateHeader(new StringsIds(LocalizedString.People.TabBarMoreTitle), ColorStyles.Light);

            ShowWatchSettings = false;

            _pairNewHiCommand = new MvxCommand(PairNewHi);
            _showFitPicDialogCommand = new MvxCommand(ShowFitPicDialog);
            // No switch exists yet at this point, so only the service and manager events are wired
            // here; switch handlers follow after the first menu build.
            AttachEventHandlers();
        }

        /// <summary>
        /// The menu is built only when none exists. Later changes arrive through the event
        /// handlers, so reappearing does not rebuild an existing menu.
        /// </summary>
        public override void ViewAppeared()
        {
            base.ViewAppeared();
            if (null == Menu)
            {
                UpdateMenu();
            }
        }

        /// <summary>Initializes the menu.</summary>
        public void InitMenu()
        {
            // Removing before adding keeps a single subscription even when InitMenu runs
            // repeatedly. AttachEventHandlers also adds the same handler, and it likewise removes
            // it first.
            DemoModeHelper.IsInDemoModeChanged -= UpdateMenu_EventHandler; // Avoid double subscription to the IsInDemoModeChanged event
            DemoModeHelper.IsInDemoModeChanged += UpdateMenu_EventHandler;

            if (null == Menu)
            {
                UpdateMenu();
            }
        }

        /// <summary>
        /// Full rebuild. Each call produces a new MenuViewModel instance, so SetProperty on Menu
        /// always raises a change notification.
        /// </summary>
        private void UpdateMenu()
        {
            Menu = CreateRootMenuAsync();
        }

        #region Menu Creation
        /// <summary>
        /// Creates fresh switch view models seeded from the current settings, wires their handlers,
        /// builds all six group fields, and returns the assembled menu.
        /// </summary>
        private MenuViewModel CreateRootMenuAsync()
        {
            // Enabled comes from NudgingSwitchEnabled, so the tips switch is greyed out in demo
            // mode unless the nudging-in-demo setting is on.
            GuidingTipsSwitch = new MenuItemSwitchViewModel
            {
                Text = new StringsIds(LocalizedString.People.MoreApplicationEnableTipsText),
                SwitchViewModel = new SwitchViewModel
                {
                    Enabled = NudgingSwitchEnabled,
                    SelectedValue = _nudgingManager.NudgingEnabled,
                    UITestID = UITestIDs.AppGuidingTipsSwitch
                }
            };

            AutoActivateSwitch = new MenuItemSwitchViewModel
            {
                Text = new StringsIds(LocalizedString.People.MoreApplicationAutoActiveFavoriteLocationsText),
                SwitchViewModel = new SwitchViewModel
                {
                    Enabled = true,
                    SelectedValue = FavoritesAutoUpdate,
                    UITestID = UITestIDs.AppAutoActivateSwitch
                }
            };

            // Created only outside demo mode; in demo mode the property keeps whatever instance it
            // held before, possibly null.
            if (!_isDemoMode)
            {
                AuracastIntroductorySwitch = new MenuItemSwitchViewModel
                {
                    Text = new StringsIds(LocalizedString.People.ACCSettingsAuracastToggle),
                    SwitchViewModel = new SwitchViewModel
                    {
                        Enabled = true,
                        SelectedValue = AuracastIntroductory
                    }
                };
            }

            // Seeded from KeepConnection, which reads DisconnectWhenGoingToBackground on the
            // connection configuration.
            DisconnectInBackgroundSwitch = new MenuItemSwitchViewModel
            {
                Text = new StringsIds(LocalizedString.People.MoreApplicationMFiOptimizeLabel),
                SwitchViewModel = new SwitchViewModel
                {
                    Enabled = true,
                    SelectedValue = KeepConnection,
                    UITestID = UITestIDs.AppDisconnectInBackgroundSwitch
                }
            };
            
            // Must run after the switches above are created. It first detaches from the current
            // properties and then attaches to the new instances held there.
            AttachEventHandlers();

            // Each call only fills its group field; the display order is decided later by
            // GetGroups.
            CreateGroupApp();
            CreateGroupWatch();
            CreateGroupGeneral();
            CreateGroupInternal();
            CreateGroupSetup();
            CreateGroupDiagnostics();

            return GetGroups();
        }

        /// <summary>
        /// Possible items, in order: exit demo (demo only), guiding tips, auto-activate, Auracast,
        /// disconnect in background, Shortcuts, then either FitPic activate or FitPic deactivate.
        /// The two FitPic checks disagree on IsFitGuideActivated, so at most one of them appears.
        /// </summary>
        private void CreateGroupApp()
        {
            _groupApp = new MenuItemGroupViewModel
            {
                HeaderText = new StringsIds(LocalizedString.People.MoreMenuTitleApp),
                Items = new ObservableCollection<MenuSimpleItemViewModel>()
            };

            // This check uses the static DemoModeHelper flag, not _isDemoMode.
            if (DemoModeHelper.IsInDemoMode)
            {
                _groupApp.Items.Add(new CommandMenuItemBadgeViewModel(new MvxCommand(() =>
                    {
                        ExitDemoMode();
                    }))
                {
                    Text = new StringsIds(LocalizedString.People.MoreApplicationExitDemo)
                });
            }

            _groupApp.Items.Add(GuidingTipsSwitch);
            _groupApp.Items.Add(AutoActivateSwitch);

            // The same condition as in the constructor. The switch itself is created in
            // CreateRootMenuAsync only when _isDemoMode is false.
            if (IsAuracastSupported && !_isDemoMode)
            {
                _groupApp.Items.Add(AuracastIntroductorySwitch);
            }

            // Shown only on iOS, outside demo mode, and only when the pair-new-instruments entry
            // is not offered in the setup group.
            if (!DemoModeHelper.IsInDemoMode && !_groupApp.Items.Contains(DisconnectInBackgroundSwitch) && DeviceInfo.Current.Platform == DevicePlatform.iOS)
            {
                if (!ShouldShowPairNewInstruments)
                {
                    _groupApp.Items.Add(DisconnectInBackgroundSwitch);
                }
            }

            // The Shortcuts page entry exists only while the assistant manager reports IsEnabled.
            if (_aiAssistant.IsEnabled)
            {
                _groupApp.Items.Add(new MenuItemBadgeViewModel(typeof(ViewModels.More.ShortcutsViewModel))
                {
                    Text = new StringsIds(LocalizedString.People.MoreApplicationSiriText),
                    AccessoryType = MenuItemAccessoryType.NavigationArrow
                });
            }

            // MvxAsyncCommand awaits the HCP flow start, so the menu item runs it asynchronously.
            if (ShouldDisplayActivateFitPic())
            {
                _groupApp.Items.Add(new CommandMenuItemBadgeViewModel(new MvxAsyncCommand(() => _fitPicManager.Start(FitPicFlowType.HcpFlow)))
                {
                    Text = new StringsIds(LocalizedString.People.FitPicMoreActivateFitPicMenuItemTitle),
                    AccessoryType = MenuItemAccessoryType.NavigationArrow,
                });
            }

            // Reuses the shared command, which opens the review/deactivate dialog rather than
            // deactivating directly.
            if (ShouldDisplayDeactivateFitPic())
            {
                _groupApp.Items.Add(new CommandMenuItemBadgeViewModel(_showFitPicDialogCommand)
                {
                    Text = new StringsIds(LocalizedString.People.FitPicMoreFitPicMenuItemTitle),
                    AccessoryType = MenuItemAccessoryType.None,
                });
            }
        }

        /// <summary>
        /// Always built, but GetGroups adds it only on iOS when ShowWatchSettings is true.
        /// </summary>
        private void CreateGroupWatch()
        {
            _groupWatch = new MenuItemGroupViewModel
            {
                HeaderText = new StringsIds(LocalizedString.People.MoreMenuTitleWatch),
                Items = new ObservableCollection<MenuSimpleItemViewModel>
                    {
                        new MenuItemBadgeViewModel(typeof(ViewModels.More.WatchSettingsViewModel))
                        {
                            Text = new StringsIds(LocalizedString.People.MoreWatchText),
                            AccessoryType = MenuItemAccessoryType.NavigationArrow
                        }
                    }
            };
        }

        /// <summary>
        /// Three fixed navigation entries: About, legal information and support.
        /// </summary>
        private void CreateGroupGeneral()
        {
            _groupGeneral = new MenuItemGroupViewModel
            {
                HeaderText = new StringsIds(LocalizedString.People.MoreMenuTitleGeneral),
                Items = new ObservableCollection<MenuSimpleItemViewModel>
                    {
                        new MenuItemBadgeViewModel(typeof(ViewModels.Terms.AboutViewModel))
                        {
                            Text = new StringsIds(LocalizedString.People.MoreGeneralAboutText),
                            AccessoryType = MenuItemAccessoryType.NavigationArrow
                        },
                        new MenuItemBadgeViewModel(typeof(ConsentLegalViewModel))
                        {
                            Text = new StringsIds(LocalizedString.People.MoreGeneralLegalInformationText),
                            AccessoryType = MenuItemAccessoryType.NavigationArrow
                        },
                        new MenuItemBadgeViewModel(typeof(ViewModels.More.SupportViewModel))
                        {
                            Text = new StringsIds(LocalizedString.People.MoreGeneralSupportText),
                            AccessoryType = MenuItemAccessoryType.NavigationArrow
                        }
                    }
            };
        }

        /// <summary>
        /// The texts are fixed English strings keyed by UI test IDs. GetGroups decides whether the
        /// group is shown.
        /// </summary>
        private void CreateGroupInternal()
        {
            _groupInternal = new MenuItemGroupViewModel
            {
                HeaderText = new StringsIds(UITestIDs.AppInternalSettings, "Internal App Settings"),
                Items = new ObservableCollection<MenuSimpleItemViewModel>
                    {
                        new MenuItemBadgeViewModel(typeof(ViewModels.More.CloudSettingsViewModel))
                        {
                            Text = new StringsIds(UITestIDs.AppInternalConfigure, "Configure")
                        }
                    }
            };
        }

        /// <summary>
        /// May end up with no items; GetGroups inserts it only when Items is non-empty.
        /// </summary>
        private void CreateGroupSetup()
        {
            _groupSetup = new MenuItemGroupViewModel
            {
                HeaderText = new StringsIds(LocalizedString.People.ConnectingNewHiParentTitle),
                Items = new ObservableCollection<MenuSimpleItemViewModel>()
            };

            // Example: the app is out of demo mode and uses a locked-in instrument, so
            // ShouldShowPairNewInstruments returns true and this entry is added.
            if (ShouldShowPairNewInstruments)
            {
                _groupSetup.Items.Add(new CommandMenuItemViewModel(_pairNewHiCommand)
                {
                    Text = new StringsIds(LocalizedString.People.ConnectingNewHiButtonLabel),
                    ImageSource = "menu_hearing_aid_s"
                });
            }

            // The async lambda is passed to a plain MvxCommand, so the command returns as soon as
            // Start reaches its first await.
            if (ShouldShowPairNewWirelessAccessoryItem())
            {
                _groupSetup.Items.Add(new CommandMenuItemViewModel(new MvxCommand(async () =>
                {
                    await _accessoryPairingManager.Start();
                }))
                {
                    Text = new StringsIds(LocalizedString.People.MorePairNewACC),
                    ImageSource = "accessory_pair_new_menu"
                });
            }
        }

        /// <summary>
        /// Produces one item per enabled log target. For example, LogToFile true and
        /// LogToEncryptedFile false gives a group with only "Share App Diagnostics"; both false
        /// leaves the group null.
        /// </summary>
        private void CreateGroupDiagnostics()
        {
            if (!_loggingManager.LogToFile && !_loggingManager.LogToEncryptedFile)
            {
                _groupDiagnostics = null;
                return;
            }

            // Now decide which log items to show
            ObservableCollection<MenuSimpleItemViewModel> diagnosticsItems = new ObservableCollection<MenuSimpleItemViewModel>();

            if (_loggingManager.LogToFile)
            {
                diagnosticsItems.Add(new CommandMenuItemBadgeViewModel(new MvxCommand(() =>
                {
                    // A failure while sharing is caught and reported in a dialog that includes the
                    // exception message, so it does not propagate out of the command.
                    try
                    {
                        _loggingManager.ShareLogs(LogType.Logs);
                    }
                    catch (Exception ex)
                    {
                        DialogViewModel.ShowDialog(
                            new StringsIds(UITestIDs.CloudSettingsInternal, "Error"),
                            new StringsIds(UITestIDs.CloudSettingsInternal, $"There was a problem sharing the diagnostics logs: {ex.Message}"));
                    }
                })){
                    Text = new StringsIds(UITestIDs.CloudSettingsInternal, "Share App Diagnostics")
                });
            }
            // The encrypted-file branch shares UserLogs and uses a localized label, while the
            // plain-file branch above uses a fixed English label.
            if (_loggingManager.LogToEncryptedFile)
            {
                diagnosticsItems.Add(new CommandMenuItemBadgeViewModel(new MvxCommand(() =>
                {
                    try
                    {
                        _loggingManager.ShareLogs(LogType.UserLogs);
                    }
                    catch (Exception ex)
                    {
                        DialogViewModel.ShowDialog(
                            new StringsIds(UITestIDs.CloudSettingsInternal, "Error"),
                            new StringsIds(UITestIDs.CloudSettingsInternal, $"There was a problem sharing the diagnostics logs: {ex.Message}"));
                    }
                }))
                {
                    Text = new StringsIds(LocalizedString.People.MoreGeneralShareUserApp)
                });
            }

            _groupDiagnostics = new MenuItemGroupViewModel
            {
                HeaderText = new StringsIds(LocalizedString.People.MoreGeneralDiagnosticsText),
                Items = diagnosticsItems
            };
        }

        /// <summary>Refresh all Menuitems and raise property change.</summary>
        public void RefreshMenu()
        {
            // Partial refresh: only the app and setup groups are rebuilt, while the switches and
            // other groups are reused. _menu is assigned directly and the change is raised
            // manually, so bindings update even though SetProperty is bypassed.
            CreateGroupApp();
            CreateGroupSetup();
            _menu = GetGroups();
            RaisePropertyChanged(nameof(Menu));
        }
        #endregion

        /// <summary>
        /// Checked in order: demo mode returns false; a locked-in instrument returns true; no
        /// OS-level pairing combined with scan-based discovery returns true; otherwise false.
        /// Example: not demo, not locked, nothing paired and UseScanForDiscovery true gives true.
        /// </summary>
        private bool ShouldShowPairNewInstruments
        {
            get
            {
                if (DemoModeHelper.IsInDemoMode)
                {
                    return false;
                }

                if (_persistenceManager.UsesLockedInInstrument())
                {
                    return true;
                }

                // The connection manager is resolved from the container on every read rather than
                // taken from _connectionManager.
                if (!Mvx.IoCProvider.GetSingleton<IConnectionManager>().AnyHearingInstrumentsPairedAtOSLevel() 
                    && _connectionManagerConfiguration.UseScanForDiscovery)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Offers activation only outside demo mode, when FitPic is usable, and while the fit guide
        /// is not yet activated.
        /// </summary>
        private bool ShouldDisplayActivateFitPic()
        {
            if (DemoModeHelper.IsInDemoMode)
            {
                return false;
            }

            if (!_fitPicManager.CanUseFitPic())
            {
                return false;
            }

            if (_fitPicManager.IsFitGuideActivated)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Mirrors the activate check but requires the fit guide to be already activated, so the
        /// two checks are never both true.
        /// </summary>
        private bool ShouldDisplayDeactivateFitPic()
        {
            if (!_fitPicManager.CanUseFitPic())
            {
                return false;
            }

            if (DemoModeHelper.IsInDemoMode)
            {
                return false;
            }

            if (!_fitPicManager.IsFitGuideActivated)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Resulting order: setup (inserted at index 0), app, watch (iOS with ShowWatchSettings),
        /// general, internal, diagnostics. Example: on Android with a non-empty setup group,
        /// internal shown and no diagnostics, the result is setup, app, general, internal.
        /// </summary>
        private MenuViewModel GetGroups()
        {
            var groups = new ObservableCollection<MenuItemGroupViewModel>();


            if (_groupApp != null)
            {
                groups.Add(_groupApp);
            }

            // The ?. and == true together skip a null group as well as one with no items.
            if (_groupSetup?.Items.Any() == true)
            {
                groups.Insert(0, _groupSetup);
            }

            if (DeviceInfo.Current.Platform == DevicePlatform.iOS)
            {
                if (ShowWatchSettings)
                {
                    groups.Add(_groupWatch);
                }
            }

            groups.Add(_groupGeneral);

            // NOTE: Comparing URLs here.
            if (DemoModeHelper.CloudURL != "https://endpoints.example" && !DemoModeHelper.IsInDemoMode)
            {
                // Reached only when the configured cloud endpoint differs from the compared value
                // and the app is out of demo mode.
                groups.Add(_groupInternal);
            }
            if (_groupDiagnostics != null)
            {
                groups.Add(_groupDiagnostics);
            }

            // A new MenuViewModel is created on every call, so callers always replace the previous
            // menu object.
            return new MenuViewModel(_tracker, _navigationService) { Groups = groups };
        }

        #region Event handlers

        /// <summary>
        /// Pairing changes affect only the setup and app entries, so a partial refresh is enough
        /// here.
        /// </summary>
        private void PairingProvider_OnPairingChanged(object sender, EventArgs e)
        {
            RefreshMenu();
        }

        /// <summary>
        /// Shared handler for every event that needs a full rebuild: demo mode, hearing system, log
        /// state and FitPic info changes.
        /// </summary>
        private void UpdateMenu_EventHandler(object sender, EventArgs e)
        {
            UpdateMenu();
        }

        /// <summary>
        /// Setting SelectedValue fires GuidingTipsPropertyChanged, which sees that the value
        /// already equals the manager's and does nothing, so no loop occurs.
        /// </summary>
        private void NudgingStateChanged(object sender, EventArgs e)
        {
            // this is to avoid null references
            if (GuidingTipsSwitch != null)
            {
                GuidingTipsSwitch.SwitchViewModel.SelectedValue = _nudgingManager.NudgingEnabled;
            }
        }

        /// <summary>
        /// The new value flows through the IsDemoMode setter, which writes it back to the hearing
        /// model. SetProperty returns false when the value is unchanged, so the write-back stops
        /// there.
        /// </summary>
        private void HearingModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IHearingModel.DemoMode))
            {
                IsDemoMode = _hearingModel.DemoMode;

                // this is to avoid null references
                if (GuidingTipsSwitch != null)
                {
                    GuidingTipsSwitch.SwitchViewModel.Enabled = NudgingSwitchEnabled;
                }
            }
        }

        /// <summary>
        /// Mirrors an external configuration change into KeepConnection, whose setter updates the
        /// switch only when the switch differs.
        /// </summary>
        private void ConnectionManagerPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IConnectionManagerConfiguration.DisconnectWhenGoingToBackground))
            {
                KeepConnection = _connectionManagerConfiguration.DisconnectWhenGoingToBackground;
            }
        }

        /// <summary>
        /// Acts only when the switch differs from the manager, which ignores the echo from
        /// NudgingStateChanged. Only disabling is tracked, with source "Menu".
        /// </summary>
        private void GuidingTipsPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var viewModel = sender as SwitchViewModel;
            if (viewModel != null
                && e.PropertyName == nameof(SwitchViewModel.SelectedValue)
                && _nudgingManager.NudgingEnabled != viewModel.SelectedValue)
            {
                if (!viewModel.SelectedValue)
                {
                    _tracker.GuidingTipsEvent().GuidingTips("Menu", "Disable");
                }

                _nudgingManager.NudgingEnabled = viewModel.SelectedValue;
            }
        }

        /// <summary>
        /// Writes the switch state through FavoritesAutoUpdate, which persists it under the current
        /// demo-mode scope.
        /// </summary>
        private void AutoActivatePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var viewModel = sender as SwitchViewModel;
            if (viewModel != null
                && e.PropertyName == nameof(SwitchViewModel.SelectedValue))
            {
                FavoritesAutoUpdate = viewModel.SelectedValue;
            }
        }

        /// <summary>
        /// Turning the switch off applies at once. Turning it on only opens a confirmation, and the
        /// configuration is unchanged until OK. Trace: the user switches on, the dialog appears,
        /// the user taps Cancel, KeepConnection becomes false, the switch flips back, this handler
        /// runs again with false, and the tracker gets false.
        /// </summary>
        private void DisconnectInBackgroundPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var viewModel = sender as SwitchViewModel;
            if (viewModel != null
                && e.PropertyName == nameof(SwitchViewModel.SelectedValue))
            {
                void CancelAction()
                {
                    KeepConnection = false;
                }

                // On OK, the configuration is set to true and the MFi state true is reported to
                // the tracker.
                void ResetSwitchState()
                {
                    KeepConnection = true;
                    TrackMFISwitch = true;
                }

                if (viewModel.SelectedValue == false)
                {
                    KeepConnection = false;
                    TrackMFISwitch = false;
                    return;
                }

                DialogButtonViewModel cancelButton = DialogViewModelInitArguments.CreateDefaultButton(new StringsIds(LocalizedString.People.ResponseOptionsCancelCaption), new MvxCommand(CancelAction));
                DialogButtonViewModel okButton = DialogViewModelInitArguments.CreateBoldButton(new StringsIds(LocalizedString.People.ResponseOptionsOKCaption), new MvxCommand(ResetSwitchState));

                DialogViewModel.ShowDialog(new StringsIds(LocalizedString.People.MoreApplicationMFiOptimizeNotificationTitle),
                                           new StringsIds(LocalizedString.People.MoreApplicationMFiOptimizeNotificationBody),
                                           buttons: new[] { cancelButton, okButton }, 
                                           uitestid: UITestIDs.DialogBoxMFiOptimizeNotification);
            }
        }

        /// <summary>
        /// Routes the switch value through AuracastIntroductory, which persists it and forwards it
        /// to the Auracast manager when one exists.
        /// </summary>
        private void AuracastIntroductoryPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var viewModel = sender as SwitchViewModel;
            if (viewModel != null && e.PropertyName == nameof(SwitchViewModel.SelectedValue))
            {
                AuracastIntroductory = viewModel.SelectedValue;
            }
        }

        #endregion

        #region More Properties

        /// <summary>
        /// Indicates wheter app is in demo mode
        /// </summary>
        public bool IsDemoMode
        {
            // Returns the local flag, which can differ from DemoModeHelper.IsInDemoMode used
            // elsewhere in the menu logic.
            get
            {
                return _isDemoMode;
            }
            set
            {
                // Everything below runs only on a real change, because SetProperty returns false
                // for an equal value.
                if (SetProperty(ref _isDemoMode, value))
                {
                    SetTrackingDimension(value);

                    // When nudging is not allowed in demo mode, entering demo saves the current
                    // nudging level under a demo-specific key and disables nudging. Leaving demo
                    // restores that saved level, defaulting to NoNudgingLevel, and re-enables
                    // nudging unless the restored level is NoNudgingLevel.
                    if (!_persistenceManager.GetUserSettingAsBool("settings.nudging.in.demo.mode"))
                    {
                        if (value)
                        {
                            var nudgingStatus = (NudgingLevel)_persistenceManager.GetUserSettingAsInt("settings.nudging.level");
                            _persistenceManager.SetUserSetting("settings.nudging.status.on.demo.mode", (int)nudgingStatus);
                            _nudgingManager.NudgingEnabled = false;
                        }
                        else
                        {
                            var nudgingStatus = (NudgingLevel)_persistenceManager.GetUserSettingAsInt("settings.nudging.status.on.demo.mode", (int)NudgingLevel.NoNudgingLevel);
                            _persistenceManager.SetUserSetting("settings.nudging.level", (int)nudgingStatus);
                            _nudgingManager.NudgingEnabled = nudgingStatus != NudgingLevel.NoNudgingLevel && !value;
                        }
                    }

                    // Keeps the hearing model in sync. When the change came from the hearing model
                    // itself, its value already matches.
                    _hearingModel.DemoMode = _isDemoMode;

                    // NudgingSwitchEnabled depends on IsDemoMode, so its notification is raised
                    // here.
                    RaisePropertyChanged(() => NudgingSwitchEnabled);
                }
            }
        }

        public bool NudgingSwitchEnabled
        {
            get
            {
                // True outside demo mode. In demo mode it is true only when the nudging-in-demo
                // user setting is on.
                return !IsDemoMode || _persistenceManager.GetUserSettingAsBool("settings.nudging.in.demo.mode");
            }
            set
            {
                // Persists the setting. Turning it off while in demo mode also disables nudging,
                // and the whole menu is rebuilt so the switch picks up the new Enabled state.
                _persistenceManager.SetUserSetting("settings.nudging.in.demo.mode", value);
                if (!value && IsDemoMode)
                {
                    _nudgingManager.NudgingEnabled = value;
                }
                UpdateMenu();

            }
        }

        /// <summary>
        /// Gets the nudge label viewmodel
        /// </summary>
        public LabelViewModel NudgeLabelViewModel => new LabelViewModel
        {
            Text = new StringsIds(LocalizedString.People.MoreApplicationEnableTipsText),
            FontStyle = SharedThemeManager.LightTheme.FontStyles.CaptionCentered
        };

        /// <summary>
        /// Gets the favorites update setting for the app.
        /// </summary>
        public bool? AutoProgramStatus => _persistenceManager.GetFavoritesAutoUpdate(_hearingModel.DemoMode);

        /// <summary>
        /// Gets or sets the favorites update setting for the app.
        /// </summary>
        public bool FavoritesAutoUpdate
        {
            get
            {
                // Persistence keeps the favorites auto-update value per demo-mode state, so demo
                // and normal mode each hold their own value.
                return _persistenceManager.GetFavoritesAutoUpdate(_hearingModel.DemoMode);
            }

            set
            {
                // Keeps the switch in step when the value is set from code; the switch is null
                // before the first menu build.
                if (AutoActivateSwitch != null)
                {
                    AutoActivateSwitch.SwitchViewModel.SelectedValue = value;
                }
                _persistenceManager.SetFavoritesAutoUpdate(value, _hearingModel.DemoMode);
                RaisePropertyChanged(() => FavoritesAutoUpdate);
            }
        }

        /// <summary>
        /// Gets or sets the Auracast introductory.
        /// </summary>
        public bool AuracastIntroductory
        {
            get
            {
                // Read straight from persistence on every access; the constructor reads it before
                // any switch exists.
                return _persistenceManager.GetAuracastIntroductory();
            }

            set
            {
                if (AuracastIntroductorySwitch != null)
                {
                    AuracastIntroductorySwitch.SwitchViewModel.SelectedValue = value;
                }
                _persistenceManager.SetAuracastIntroductory(value);
                RaisePropertyChanged(() => AuracastIntroductory);
                // Forwards the value just persisted, read back through the getter, to the Auracast
                // manager, which is null when Auracast was unsupported or demo mode was on at
                // construction.
                _auracastIntroductoryManager?.SetAuracastIntroductory(AuracastIntroductory);
            }
        }

        /// <summary>
        /// Gets or sets the keepConnection setting.
        /// </summary>
        public bool KeepConnection
        {
            get
            {
                // Backed directly by DisconnectWhenGoingToBackground on the connection
                // configuration; there is no local field.
                return _connectionManagerConfiguration.DisconnectWhenGoingToBackground;
            }

            set
            {
                // The switch is updated only when it differs, because writing the same value back
                // would trigger DisconnectInBackgroundPropertyChanged and could reopen its
                // confirmation dialog.
                if ((DisconnectInBackgroundSwitch != null) && (DisconnectInBackgroundSwitch.SwitchViewModel.SelectedValue != value))
                {
                    DisconnectInBackgroundSwitch.SwitchViewModel.SelectedValue = value;
                }
                _connectionManagerConfiguration.DisconnectWhenGoingToBackground = value;
                RaisePropertyChanged(() => KeepConnection);
            }
        }
        #endregion

        #region Pair New HI

        /// <summary>
        /// Event to show New HI flow
        /// </summary>
        public event EventHandler PairNewHI;

        /// <summary>
        /// Asks for confirmation first. "No" runs an empty command; confirming raises PairNewHI for
        /// listeners and then restarts the entry flow.
        /// </summary>
        private void PairNewHi()
        {
            var confirmNewHi = new MvxCommand(() =>
            {
                PairNewHI?.Invoke(this, EventArgs.Empty);
                LaunchEntryFlow();
            });
            
            var buttons = new List<DialogButtonViewModel>
            {
                DialogViewModelInitArguments.CreateDefaultButton(new StringsIds(LocalizedString.People.ConsentPopupButtonNo), new MvxCommand(() => { })),
                DialogViewModelInitArguments.CreateDefaultButton(new StringsIds(LocalizedString.People.ConnectingNewHiNotificationPairButtonLabel), confirmNewHi)
            };
            DialogViewModel.ShowDialog(new StringsIds(LocalizedString.People.ConnectingNewHiNotificationHeader), new StringsIds(LocalizedString.People.ConnectingNewHiNotificationBody), buttons: buttons, uitestid: UITestIDs.DialogBoxHiPairNew);
        }

        /// <summary>
        /// refresh hi entry flow
        /// </summary>
        private void LaunchEntryFlow()
        {
            // Order: forget the current system, leave demo mode (which restores nudging and the
            // tracking dimension), then restart the startup manager.
            _connectionManager.ForgetSystem(true);
            IsDemoMode = false;
            _startupManager.Start();

        }

        #endregion

        #region Exit Demo Mode

        /// <summary>
        /// Clears demo mode before removing the demo accessories and restarting the startup
        /// manager, so startup runs with demo mode already off.
        /// </summary>
        private void ExitDemoMode()
        {
            IsDemoMode = false;
            _demoAccessoryManager.RemoveAllDemoDevices();
            _startupManager.Start();
        }
        #endregion Exit Demo Mode

        /// <summary>
        /// Vertical dialog with three buttons: review photos starts the HCP flow from reference,
        /// deactivate turns off the fit guide, and cancel does nothing.
        /// </summary>
        private void ShowFitPicDialog()
        {
            MvxCommand deactivateAction = new MvxCommand(() =>
            {
                _fitPicManager.DeactivateFitGuide();
            });
            MvxCommand showReferencePhotosAction = new MvxCommand(async () =>
                       {
                           await _fitPicManager.Start(FitPicFlowType.HcpFlowFromReference);
                       });
            MvxCommand doNothingAction = new MvxCommand(() =>
            {
                // No-op
            });

            var buttons = new List<DialogButtonViewModel>
            {
                DialogViewModelInitArguments.CreateDefaultButton(new StringsIds(LocalizedString.People.FitPicMoreReviewPhotosButtonTitle), showReferencePhotosAction),
                DialogViewModelInitArguments.CreateBoldButton(new StringsIds(LocalizedString.People.FitPicMoreDeactivateFitGuideButtonTitle), deactivateAction),
                DialogViewModelInitArguments.CreateDefaultButton(new StringsIds(LocalizedString.People.ConsentPopupButtonCancel), doNothingAction)
            };

            DialogViewModel.ShowDialog(new StringsIds(LocalizedString.People.FitPicMoreFitPicMenuItemTitle),
                                       new StringsIds(LocalizedString.People.FitPicMoreDeactivateFitGuideDialogBody),
                                       buttons: buttons,
                                       uitestid: UITestIDs.DialogBoxDeactivateFitGuide,
                                       orientation: GNOrientation.Vertical);
        }

        /// <summary>
        /// Called from the constructor with the starting flag and from the IsDemoMode setter on
        /// each change.
        /// </summary>
        private void SetTrackingDimension(bool val)
        {
            // The demo-mode dimension is reported as Demo in demo mode, otherwise as
            // SmartPhone.
            _tracker.CustomDimensionEvent().SetCustomDimension(val ? CustomDimension.Demo : CustomDimension.SmartPhone, UserDimension.DemoMode);
        }

        /// <summary>
        /// Wiring handlers here means settings changed while the view was hidden are not reflected
        /// until it appears again.
        /// </summary>
        public override void ViewAppearing()
        {
            base.ViewAppearing();
            AttachEventHandlers();
        }

        /// <summary>
        /// Detaching here stops a hidden view from reacting to events; ViewAppearing attaches the
        /// handlers again.
        /// </summary>
        public override void ViewDisappeared()
        {
            base.ViewDisappeared();
            DetachEventHandlers();
        }

        /// <summary>
        /// Detaching first makes this method idempotent, so the constructor, each rebuild and
        /// ViewAppearing can all call it without duplicate subscriptions.
        /// </summary>
        private void AttachEventHandlers()
        {
            DetachEventHandlers();
            // Wire-up the event handlers
            _connectionManagerConfiguration.PropertyChanged += ConnectionManagerPropertyChanged;
            _hearingModel.PropertyChanged += HearingModelPropertyChanged;
            _pairingProvider.OnPairingChanged += PairingProvider_OnPairingChanged;
            _hearingModel.HearingSystemChanged += UpdateMenu_EventHandler;
            _loggingManager.LogStateChanged += UpdateMenu_EventHandler;
            _nudgingManager.NudgingStateChanged += NudgingStateChanged;
            _fitPicManager.FlowNavigationEvents.DidUpdateFitInfo += UpdateMenu_EventHandler;
            // Static event; InitMenu subscribes the same handler, and both paths remove it before
            // adding.
            DemoModeHelper.IsInDemoModeChanged += UpdateMenu_EventHandler;
            if (GuidingTipsSwitch != null && GuidingTipsSwitch.SwitchViewModel != null)
            {
                GuidingTipsSwitch.SwitchViewModel.PropertyChanged += GuidingTipsPropertyChanged;
            }
            if (AutoActivateSwitch != null && AutoActivateSwitch.SwitchViewModel != null)
            {
                AutoActivateSwitch.SwitchViewModel.PropertyChanged += AutoActivatePropertyChanged;
            }
            if (DisconnectInBackgroundSwitch != null && DisconnectInBackgroundSwitch.SwitchViewModel != null)
            {
                DisconnectInBackgroundSwitch.SwitchViewModel.PropertyChanged += DisconnectInBackgroundPropertyChanged;
            }
            // The Auracast handler is wired only under the same support and demo-mode condition
            // used when the switch is created and added to the menu.
            if (AuracastIntroductorySwitch != null && AuracastIntroductorySwitch.SwitchViewModel != null && IsAuracastSupported && !_isDemoMode)
            {
                AuracastIntroductorySwitch.SwitchViewModel.PropertyChanged += AuracastIntroductoryPropertyChanged;
            }
        }

        /// <summary>
        /// Removing a handler that is not subscribed has no effect, so this can run before anything
        /// was attached.
        /// </summary>
        private void DetachEventHandlers()
        {
            _connectionManagerConfiguration.PropertyChanged -= ConnectionManagerPropertyChanged;
            _hearingModel.PropertyChanged -= HearingModelPropertyChanged;
            _pairingProvider.OnPairingChanged -= PairingProvider_OnPairingChanged;
            _hearingModel.HearingSystemChanged -= UpdateMenu_EventHandler;
            _loggingManager.LogStateChanged -= UpdateMenu_EventHandler;
            _nudgingManager.NudgingStateChanged -= NudgingStateChanged;
            _fitPicManager.FlowNavigationEvents.DidUpdateFitInfo -= UpdateMenu_EventHandler;
            DemoModeHelper.IsInDemoModeChanged -= UpdateMenu_EventHandler;
            if (GuidingTipsSwitch != null && GuidingTipsSwitch.SwitchViewModel != null)
            {
                GuidingTipsSwitch.SwitchViewModel.PropertyChanged -= GuidingTipsPropertyChanged;
            }
            if (AutoActivateSwitch != null && AutoActivateSwitch.SwitchViewModel != null)
            {
                AutoActivateSwitch.SwitchViewModel.PropertyChanged -= AutoActivatePropertyChanged;
            }
            if (DisconnectInBackgroundSwitch != null && DisconnectInBackgroundSwitch.SwitchViewModel != null)
            {
                DisconnectInBackgroundSwitch.SwitchViewModel.PropertyChanged -= DisconnectInBackgroundPropertyChanged;
            }
            // Uses the same condition as the attach side, so a handler attached under it is
            // removed under it as long as support and demo state have not changed in between.
            if (AuracastIntroductorySwitch != null && AuracastIntroductorySwitch.SwitchViewModel != null && IsAuracastSupported && !_isDemoMode)
            {
                AuracastIntroductorySwitch.SwitchViewModel.PropertyChanged -= AuracastIntroductoryPropertyChanged;
            }
        }

        /// <summary>
        /// True when demo mode is on and demo devices are available, or when any instrument
        /// supports accessories. Example: not in demo, one instrument supporting the accessory
        /// feature gives true.
        /// </summary>
        private bool ShouldShowPairNewWirelessAccessoryItem()
        {
            var isDemoModeAndDemoDevicesAvailable = IsDemoMode && _demoAccessoryManager.DemoDevicesAvailable;
            var isAppSupportingAccessories = _hearingModel.CurrentHearingSystem.IsFeatureSupportedByAnyInstrument(SupportedFeatures.MicroPhonicsAccessory);

            return isDemoModeAndDemoDevicesAvailable || isAppSupportingAccessories;
        }
    }
}
