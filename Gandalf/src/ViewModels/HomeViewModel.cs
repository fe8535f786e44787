/*
 * Drives the home screen: the constructor builds the card, program, slider, carousel, fine-tune
 * and audio-stream child view models and exposes them for binding, and the class runs the
 * guided-tip ("nudge") flow. SetNudgeMessage reads persisted user settings and the nudging
 * manager, then either publishes a tip through NudgeMessage or navigates to the nudging intro. The
 * dialog button commands write the user's answer back into those settings. Lifecycle overrides
 * start and stop accessory scanning and attach or detach handlers for receiver status, program
 * changes and tab selection, so MainViewModel must be assigned before the view appears.
 */
using System;
using System.Collections.Generic;
using Gandalf.Classes;
using Gandalf.Extensions;
using Gandalf.Home;
using Gandalf.Home.TopCarousel;
using Gandalf.Managers;
using Gandalf.Managers.StartupManager.Rules;
using Gandalf.Managers.VolumeManager;
using Gandalf.Nudging;
using Gandalf.ReceiverInEar;
using Gandalf.UltraFocus;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Factories;
using Gandalf.ViewModels.Home.AudioStreamOverAir;
using Gandalf.ViewModels.Home.Cards;
using Gandalf.ViewModels.Nudging;
using GN.Fitting.DeviceStorage;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using CyveZo.App.Accessory.Extensions;
using CyveZo.App.Accessory.Scanning;
using CyveZo.App.Model;
using CyveZo.App.Tracing;
using CyveZo.App.Tracking.Gandalf.Extensions;
using DeviceSliderPairViewModel = Gandalf.Home.DeviceSliderPairViewModel;
using VolumeSliderPairViewModel = Gandalf.Home.VolumeSliderPairViewModel;

namespace Gandalf.ViewModels
{
    public class HomeViewModel : Gandalf.StateMachine.StateMachineViewModel, INudge
    {
        /// <summary>
        /// Bound to the command that takes an archived tip out of archive mode; it is created in
        /// InitNudging.
        /// </summary>
        public MvvmCross.Commands.IMvxCommand ResetNudgeItemCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Backing field of NudgeMessage; while it is non-null a tip counts as published, and
        /// SetNudgeMessage returns at once.
        /// </summary>
        private NudgeInformation nudgeMessage;
        /// <summary>
        /// Both this and the persistence manager below are resolved from the IoC container in
        /// InitNudging, which must run before SetNudgeMessage or any tip handler uses them.
        /// </summary>
        CyveZo.App.Tracking.ITracker _tracker;
        Persistence.IPersistenceManager _persistenceManager;

        public MvvmCross.Commands.IMvxCommand NudgeItemNotAvailableCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Called once from the constructor; it resolves the two services and creates both tip
        /// commands with NudgeInformation as their parameter type.
        /// </summary>
        public void InitNudging()
        {
            _persistenceManager = MvvmCross.Mvx.IoCProvider.Resolve<Persistence.IPersistenceManager>();
            _tracker = MvvmCross.Mvx.IoCProvider.Resolve<CyveZo.App.Tracking.ITracker>();

            ResetNudgeItemCommand = new MvvmCross.Commands.MvxCommand<NudgeInformation>(OnResetNudgeItemCommand);
            NudgeItemNotAvailableCommand = new MvvmCross.Commands.MvxCommand<NudgeInformation>(OnNudgeItemNotAvailableCommand);

        }

        /// <summary>
        /// Threshold that GetElapsedTimeFromLastNudge must strictly exceed on the non-accelerated
        /// path; with the value 2, an elapsed value of 2 does not open the intro but 2.5 does.
        /// </summary>
        double DaysToStartNudgingIntro = 2;

        /// <summary>
        /// Each check returns as soon as it fails, in this order: a tip is already published; an
        /// archive tip, which is published at once, skipping every later condition; instruments are
        /// connected; demo mode without the demo opt-in; and nudging disabled after the intro was
        /// seen. Callers cannot await this method, and it hands control back to them at the first
        /// awaited navigation.
        /// </summary>
        public async void SetNudgeMessage()
        {
            if (nudgeMessage != null)
                return;

            // The stored integer is cast straight to NudgingLevel without a range check.
            var nudgingLevel = (NudgingLevel)_persistenceManager.GetUserSettingAsInt("settings.nudging.level");
            var nudgiemessage = _nudgingManager.GetNudgingMessage(nudgingLevel);

            string timeStamp = null;

            if (nudgiemessage != null && nudgiemessage.ShowFromArchive == true)
            {
                NudgeMessage = nudgiemessage;
                return;
            }

            if (!_nudgingManager.AnyConnectedHearingInstruments)
                return;

            if (DemoModeHelper.IsInDemoMode && !_persistenceManager.GetUserSettingAsBool("settings.nudging.in.demo.mode"))
                return;

            timeStamp = _persistenceManager.GetUserSettingAsString("settings.nudging.time.stamp");
            var nudgingIntroShown = _persistenceManager.GetUserSettingAsBool("settings.nudging.intro.shown");

            // A disabled manager blocks only once the intro has been shown; before that, control
            // goes on to the level checks so the intro can still open.
            if (!_nudgingManager.NudgingEnabled)
                if (nudgingIntroShown)
                    return;

            // Nothing below runs until the entry flow is flagged as completed.
            if (_persistenceManager.GetUserSettingAsBool("settings.entry.flow.completed"))
            {
                // With no level stored, the only possible outcome is navigation to the intro;
                // accelerated mode opens it immediately and skips the time-stamp and elapsed-time
                // checks.
                if (nudgingLevel == NudgingLevel.NoNudgingLevel)
                {
                    if (_persistenceManager.GetUserSettingAsBool("settings.nudging.accelerated.mode"))
                    {
                        // show nudging intro dialog 
                        await _navigationService.Navigate<NudgingIntroViewModel>();
                    }
                    else
                    {
                        if (timeStamp == "")
                            return;

                        // Strict comparison against DaysToStartNudgingIntro, so an elapsed value
                        // equal to the threshold still waits.
                        if (_nudgingManager.GetElapsedTimeFromLastNudge() > DaysToStartNudgingIntro)
                            await _navigationService.Navigate<NudgingIntroViewModel>();
                    }
                }

                else // nudging level set
                {
                    // With a level set, a non-null tip is published after calling
                    // NudgingDoneSetTab with 0; a null tip leaves NudgeMessage unchanged.
                    if (nudgiemessage != null)
                    {
                        _nudgingManager.NudgingDoneSetTab(0);
                        NudgeMessage = nudgiemessage;
                    }
                }
            }
        }

        /// <summary>
        /// Resets the item out of archive mode, then builds the dialog text from the localized
        /// message with its "%@" placeholder removed, followed by the titles of the selected card's
        /// center cards joined with " / ". For titles "A", "B" and "C" the appended part is "A / B
        /// / C"; the separator is added after every index except the last.
        /// </summary>
        private void OnNudgeItemNotAvailableCommand(NudgeInformation nudgeItem)
        {
            _nudgingManager.ShowFromArchiveNudgeItem(nudgeItem, false);
            var s = new StringsIds("WatchFeatureIsNotAvailable").Replace("%@", "");
            var t = "";
            foreach (var c in cardModel.SelectedCard.CenterCards)
            {
                t += c.Title;
                if (cardModel.SelectedCard.CenterCards.IndexOf(c) < cardModel.SelectedCard.CenterCards.Count - 1)
                    t += " / ";
            }
            s += t;
            // Back returns to the tip list without marking the tip as shown (argument false); OK
            // only clears the published tip.
            var dialogButtons = new List<DialogButtonViewModel>
            {
                DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("NudgingTipBackToArchiveButton"), new MvxCommand(() => { NudgingBackToTips(false); }), true),
                DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("FavoriteDetailsButtonOK"),new MvxCommand(NudgeNotAvailableOk), true)
            };
            DialogViewModel.ShowDialog(null, s, dialogButtons, UITestIDs.DialogBoxWatchFeatureIsNotAvailable);
        }

        private void OnResetNudgeItemCommand(NudgeInformation nudgeItem)
        {
            _nudgingManager.ShowFromArchiveNudgeItem(nudgeItem, false);
        }

        /// <summary>
        /// Handles "don't show again". It marks the current tip as shown and stores the current UTC
        /// time in invariant culture, so the text has the same format under any locale. It then
        /// writes -1 as the level, flushes, records a tracking event, disables nudging in the
        /// manager and clears the published tip.
        /// </summary>
        public void NudginghandleNoThanks()
        {
            _nudgingManager.MarkNudgeItemAsShown(nudgeMessage);
            _persistenceManager.SetUserSetting("settings.nudging.time.stamp", DateTime.UtcNow.ToString(System.Globalization.CultureInfo.InvariantCulture));
            _persistenceManager.SetUserSetting("settings.nudging.level", -1);
            _persistenceManager.FlushUserSettings();

            _tracker.GuidingTipsEvent().GuidingTips("GuidingTip", "Disable");
            _nudgingManager.NudgingEnabled = false;
            NudgeMessage = null;
        }

        /// <summary>
        /// Returns from a tip to the tip list. The tip is marked and time-stamped only when shown
        /// is true; both paths call NudgingDoneSetTab with 2 and clear the tip. It does nothing if
        /// either manager is still null.
        /// </summary>
        public void NudgingBackToTips(bool shown)
        {
            if (_nudgingManager == null || _persistenceManager == null)
                return;

            if (shown)
            {
                _nudgingManager.MarkNudgeItemAsShown(nudgeMessage);
                _persistenceManager.SetUserSetting("settings.nudging.time.stamp", DateTime.UtcNow.ToString(System.Globalization.CultureInfo.InvariantCulture));
                _persistenceManager.FlushUserSettings();
            }
            _nudgingManager.NudgingDoneSetTab(2);
            NudgeMessage = null;
        }

        /// <summary>
        /// Marks the published tip as shown and saves the time stamp before the null check. For a
        /// top-carousel tip it then moves the carousel to its selected entry, and finally clears
        /// the tip.
        /// </summary>
        public void NudginghandleGotIt(NudgeInformation nudgemessage)
        {
            _nudgingManager.MarkNudgeItemAsShown(nudgeMessage);
            _persistenceManager.SetUserSetting("settings.nudging.time.stamp", DateTime.UtcNow.ToString(System.Globalization.CultureInfo.InvariantCulture));
            _persistenceManager.FlushUserSettings();
            if (nudgeMessage == null)
                return;


            if (NudgeMessage.IsTopCarouselNudge())
                topCaruselle.SelectionMoveToSelectedCommand.Execute();

            NudgeMessage = null;
        }

        private void NudgeNotAvailableOk()
        {
            NudgeMessage = null;
        }


        /// <summary>
        /// The int is cast to NudgeItem, so callers pass the enum's underlying value.
        /// </summary>
        public void IncrementNudgeUsecount(int nudgeItem)
        {
            _nudgingManager.IncrementUseCount((NudgeItem)nudgeItem);
        }


        /// <summary>
        /// One list instance is shared by both button builders; each build clears and refills it,
        /// so a list returned earlier changes on the next call.
        /// </summary>
        public List<NudgingDialogButtonViewModel> NudgingDialogButtons { get; private set; } = new List<NudgingDialogButtonViewModel>();

        /// <summary>
        /// Automatic tips get "don't show again" plus "got it"; tips reopened from the archive get
        /// "back" plus "got it". The argument is dereferenced, so it must not be null.
        /// </summary>
        public IEnumerable<NudgingDialogButtonViewModel> GetNudgeDialogButtons(NudgeInformation nudgeMessage)
        {
            return !nudgeMessage.ShowFromArchive ? CreateNudgingAutoDialogButtons() : CreateNudgingArchiveDialogButtons();
        }

        private List<NudgingDialogButtonViewModel> CreateNudgingArchiveDialogButtons()
        {
            NudgingDialogButtons.Clear();
            NudgingDialogButtons.Add(CreateBackButton());
            NudgingDialogButtons.Add(CreateGotItButton());
            return NudgingDialogButtons;
        }

        private List<NudgingDialogButtonViewModel> CreateNudgingAutoDialogButtons()
        {
            NudgingDialogButtons.Clear();
            NudgingDialogButtons.Add(CreateDontShowAgainButton());
            NudgingDialogButtons.Add(CreateGotItButton());
            return NudgingDialogButtons;
        }

        private NudgingDialogButtonViewModel CreateGotItButton()
        {
            // The lambda reads NudgeMessage when the button is pressed, not when it is created.
            return NudgingDialogViewModelInitArguments.CreateDefaultButton(new StringsIds("NudgingTipConfirmButton"), new MvxCommand(() => { NudginghandleGotIt(NudgeMessage); }), true, true);
        }

        private NudgingDialogButtonViewModel CreateDontShowAgainButton()
        {
            return NudgingDialogViewModelInitArguments.CreateDefaultButton(new StringsIds("NudgingTipCancelButton"),
                new MvxCommand(NudginghandleNoThanks), true, false);
        }

        private NudgingDialogButtonViewModel CreateBackButton()
        {
            // Back from an archived tip passes true, so the tip is marked as shown and
            // time-stamped, unlike the back button of the not-available dialog.
            return NudgingDialogViewModelInitArguments.CreateDefaultButton(new StringsIds("NudgingTipBackToArchiveButton"), new MvxCommand(() => { NudgingBackToTips(true); }), true, false);
        }

        /// <summary>
        /// Every assignment raises a change notification, including null or an unchanged value, so
        /// bound views refresh on each set.
        /// </summary>
        public NudgeInformation NudgeMessage {
            get
            {
                return nudgeMessage;
            }
            set
            {
                nudgeMessage = value;
                RaisePropertyChanged(()=>NudgeMessage);
            }
        }
        /// <summary>
        /// Assigned from outside; ViewAppeared, AttachEventHandlers and DetachEventHandlers
        /// dereference it, so it must be set before the view lifecycle starts.
        /// </summary>
        public MainViewModel MainViewModel
        {
            set;
            get;
        }

        private readonly Gandalf.ReceiverInEar.IReceiverInEarManager _rieManager;
        private readonly Gandalf.Nudging.INudgingManager _nudgingManager;
        private CardsViewModel cardModel;
        public CardsViewModel CardModel
        {
            get { return cardModel; }
        }

        private HomeDisableStateViewModel disableStateModel;
        public HomeDisableStateViewModel DisableStateModel
        {
            get
            {
                return disableStateModel;
            }
            set
            {
                SetProperty(ref disableStateModel, value);
            }
        }

        private bool visible;
        public bool ProgramOverviewVisible
        {
            get
            {
                return visible;
            }
            set
            {
                SetProperty(ref visible, value);
            }
        }

        ProgramOverviewViewModel programOverview;
        public ProgramOverviewViewModel ProgramOverview
        {
            get { return programOverview; }
        }

        TopCarouselViewModel topCaruselle;
        public TopCarouselViewModel TopCaruselle
        {
            get { return topCaruselle; }
        }

        public IProgramManager ProgramManager
        {
            get;
        }

        private ButtonViewModel finetuneButton;

        public ButtonViewModel FineTuneButton
        {
            get { return finetuneButton; }
        }

        private bool cardsVisible = true;

        public bool CardsVisible
        {
            get { return cardsVisible; }
            set { SetProperty(ref cardsVisible, value); }
        }

        private bool deviceVisible;
        public bool DeviceVisible
        {
            get { return deviceVisible; }
            set { SetProperty(ref deviceVisible, value); }
        }

        private readonly IMvxNavigationService _navigationService;
        private readonly ITracer _tracer;

        private readonly IAccessoryScanManager _accessoryScanManager;
        private readonly IHearingModel _hearingModel;


        public VolumeSliderPairViewModel VolumeSliderPair { get; }

        public DeviceSliderPairViewModel DeviceSliderPair { get; }

        private HomeNotificationViewModel homeNotification = new HomeNotificationViewModel();
        public HomeNotificationViewModel HomeNotification
        {
            get { return homeNotification; }
            set { SetProperty(ref homeNotification, value); }
        }

        /// <summary>
        /// Creates the homeViewModel
        /// </summary>
        /// <param name="rieManager">will be use to detect and manage RIEs</param>
        /// <param name="nudgingManager">Used to manage nudging services</param>
        /// <param name="navigationService">Used to request navigation to other pages/views</param>
        /// <param name="accessoryScanManager">Used to manage scan for accessories</param>
        public HomeViewModel(IReceiverInEarManager rieManager, Gandalf.Nudging.INudgingManager nudgingManager, IMvxNavigationService navigationService, IAccessoryScanManager accessoryScanManager, IHearingModel hearingModel)
        {
            _rieManager = rieManager ?? throw new ArgumentNullException(nameof(rieManager));
            _nudgingManager = nudgingManager ?? throw new ArgumentNullException(nameof(nudgingManager));
            _hearingModel = hearingModel ?? throw new ArgumentNullException(nameof(hearingModel));

            _accessoryScanManager = accessoryScanManager ?? throw new ArgumentNullException(nameof(accessoryScanManager));
            _navigationService = navigationService;

            _tracer = Mvx.IoCProvider.Resolve<ITracer>();

            // Both card programs are ensured before navigating, and the SoundEnhancer use count
            // goes up only after the navigation task completes.
            ShowFineTuning = new MvxCommand(async () =>
            {
                cardModel.EnsureLeftProgram();
                cardModel.EnsureRightProgram();
                await navigationService.Navigate<FineTuningViewModel>();
                _nudgingManager.IncrementUseCount(NudgeItem.SoundEnhancer);
            });

            OnRefresh = new MvxCommand(Refresh);
            ProgramManager = Mvx.IoCProvider.Resolve<IProgramManager>();

            programOverview = Mvx.IoCProvider.IoCConstruct<ProgramOverviewViewModel>();
            programOverview.Owner = this;

            // The card model gets this view model as its owner and is exposed read-only through
            // CardModel.
            cardModel = new CardsViewModel(Mvx.IoCProvider.Resolve<IVolumeManager>(), Mvx.IoCProvider.Resolve<ICallManager>(), this, Mvx.IoCProvider.Resolve<MvvmCross.Plugin.Messenger.IMvxMessenger>());

            disableStateModel = Mvx.IoCProvider.IoCConstruct<HomeDisableStateViewModel>();

            VolumeSliderPair = new VolumeSliderPairViewModel(Mvx.IoCProvider.Resolve<IVolumeManager>(), this);
            DeviceSliderPair = Mvx.IoCProvider.IoCConstruct<DeviceSliderPairViewModel>();
            topCaruselle = Mvx.IoCProvider.IoCConstruct<TopCarouselViewModel>();

            VolumeSliderPair.AdjustVolumes(false);
            DeviceSliderPair.AdjustVolumes(false);
            finetuneButton = ButtonViewModelFactory.CreateButton("icon_finetune_s", new StringsIds("HomeButtonLabelFineTune"), ShowFineTuning, ColorStyles.Dark);
            finetuneButton.ShowBorder = true;
            finetuneButton.UITestID = "HomeButtonLabelFineTune";

            // These calls subscribe receiver-status and program-change handlers and resolve the
            // services that the tip handlers need.
            InitNudging();
            InitReceiverDetection();
            this.InitUltraFocusDetection();

            AudioStreams = Mvx.IoCProvider.IoCConstruct<AudioStreamsViewModel>();
            
        }

        private bool isDisposed = false;
        
        /// <summary>
        /// In demo mode nothing beyond the base call happens. Otherwise it subscribes to
        /// hearing-system changes, which ViewDisappearing removes again. When the main tab index is
        /// 0 it also starts a spin-up scan if none is running and, where Auracast is supported,
        /// queries the active stream; neither task is awaited.
        /// </summary>
        public override void ViewAppeared()
        {
            base.ViewAppeared();
            if(DemoModeHelper.IsInDemoMode) return;
            _hearingModel.HearingSystemChanged += HearingModelOnHearingSystemChanged;
            
            if (MainViewModel.SelectedIndex == 0)
            {
                if (_accessoryScanManager.IsScanning == false)
                    _accessoryScanManager.StartScanning(spinUpScan: true).FireAndForgetSafeAsync();

                if (AudioStreams.IsAuracastSupported)
                    AudioStreams.GetActiveAuracastStreaming().FireAndForgetSafeAsync();
            }
        }

        /// <summary>
        /// Starts a spin-up scan after a hearing-system change only if scanning has stopped, and
        /// ignores the event in demo mode.
        /// </summary>
        private void HearingModelOnHearingSystemChanged(object sender, HearingSystemChangedEventArgs e)
        {
            if(DemoModeHelper.IsInDemoMode) return;

            if (_accessoryScanManager.IsScanning == false)
            {
                _accessoryScanManager.StartScanning(spinUpScan: true);
            }
        }

        /// <summary>
        /// Mirrors ViewAppeared: it unsubscribes and stops scanning whatever tab is selected, and
        /// returns early in demo mode, where no subscription was made.
        /// </summary>
        public override void ViewDisappearing()
        {
            base.ViewDisappearing();
            if(DemoModeHelper.IsInDemoMode) return;
            _hearingModel.HearingSystemChanged -= HearingModelOnHearingSystemChanged;
            _accessoryScanManager.StopScanning();
        }

        public override void Cleanup()
        {
            
        }

        public override void TearDown()
        {
            
        }

        /// <summary>
        /// Backs OnRefresh by raising change notifications for every property, so all bindings read
        /// their values again.
        /// </summary>
        private void Refresh()
        {
            // Send property changed message for all properties
            RaiseAllPropertiesChanged();
            return;
        }

        public MvxCommand ShowFineTuning { get; private set; }
        public MvxCommand OnRefresh { get; private set; }

        /// <summary>
        /// Subscribes OnRieStatusChanged and constructs the error handler and cloud updater through
        /// the container.
        /// </summary>
        private void InitReceiverDetection()
        {
            //  Initialize receiver error logic.

            var errorHandler = Mvx.IoCProvider.IoCConstruct<Gandalf.ReceiverInEar.RieErrorHandler>();

            _rieManager.RieStatusChanged += OnRieStatusChanged;

            Mvx.IoCProvider.IoCConstruct<Gandalf.ReceiverInEar.RieCloudUpdater>();
        }

        private static readonly CyveZo.App.Common.Logging.ILogger Logger = CyveZo.App.Common.Logging.LogProvider.LogManager.GetLogger<HomeViewModel>();
        
        /// <summary>
        /// Selecting tab index 0 starts a spin-up scan; any other index stops scanning.
        /// </summary>
        private void OnSelectedTabChanged(object sender, int e)
        {
            if(DemoModeHelper.IsInDemoMode) return;
            
            if (e == 0)
                _accessoryScanManager.StartScanning(spinUpScan: true);
            else
                _accessoryScanManager.StopScanning();
        }

        /// <summary>
        /// Starts the startup manager only when its receiver-in-ear dialog rule matches. Because
        /// the rule check is awaited inside an event handler, the start can happen after the event
        /// has returned.
        /// </summary>
        private async void OnRieStatusChanged(object sender, EventArgs e)
        {
            var startupManager = Mvx.IoCProvider.GetSingleton<IStartupManager>();

            if (await startupManager.GetRule<ReceiverInEarDialogRule>().IsMatchAsync())
                startupManager.Start();
        }

        private AudioStreamsViewModel _audioStreams;
        public AudioStreamsViewModel AudioStreams
        {
            get => _audioStreams;
            set
            {
                SetProperty(ref _audioStreams, value);
            }
        }
        
        private UserDialogHandler _userDialogHandler;

        /// <summary>
        /// Constructs the dialog handler that OnProgramChangeInitiated calls, then subscribes that
        /// handler to program changes.
        /// </summary>
        private void InitUltraFocusDetection()
        {
            _userDialogHandler = Mvx.IoCProvider.IoCConstruct<UserDialogHandler>();

            ProgramManager.ProgramChangeInitiated += OnProgramChangeInitiated;
        }

        /// <summary>
        /// Wraps the ultra-focus rule check in start and end trace entries on three channels, so
        /// each channel's log brackets the check.
        /// </summary>
        private void OnProgramChangeInitiated(object sender, EventArgs e)
        {
            var method = $"{nameof(HomeViewModel)}.{nameof(OnProgramChangeInitiated)}";
            _tracer.Log("ProgramChange", method + " start");
            _tracer.Log("ProgramChangeHearingInstrument1", method + " start");
            _tracer.Log("ProgramChangeHearingInstrument2", method + " start");

            _userDialogHandler.CheckUFRule();

            _tracer.Log("ProgramChange", method + " end");
            _tracer.Log("ProgramChangeHearingInstrument1", method + " end");
            _tracer.Log("ProgramChangeHearingInstrument2", method + " end");
        }

        public override void Prepare(string parameter)
        {
        }


        /// <summary>
        /// Attaches handlers before passing the appearing call on to the audio streams model; the
        /// null-conditional covers an unset AudioStreams.
        /// </summary>
        public override async void ViewAppearing()
        {
            base.ViewAppearing();
            AttachEventHandlers();
            
            AudioStreams?.ViewAppearing();
        }

        /// <summary>
        /// Detaches the handlers that ViewAppearing attaches again on the next appearance.
        /// </summary>
        public override void ViewDisappeared()
        {
            base.ViewDisappeared();
            DetachEventHandlers();
            AudioStreams?.ViewDisappeared();
        }

        /// <summary>
        /// Removing a delegate that is not subscribed does nothing, and removing one that is
        /// subscribed drops a single copy. Detaching first therefore also removes the subscriptions
        /// made in the constructor and leaves a single subscription of each handler.
        /// </summary>
        private void AttachEventHandlers()
        {
            // ensure we don't duplicate them
            DetachEventHandlers();

            _rieManager.RieStatusChanged += OnRieStatusChanged;
            ProgramManager.ProgramChangeInitiated += OnProgramChangeInitiated;
            MainViewModel.SelectedTabChanged += OnSelectedTabChanged;
        }

        private void DetachEventHandlers()
        {
            _rieManager.RieStatusChanged -= OnRieStatusChanged;
            ProgramManager.ProgramChangeInitiated -= OnProgramChangeInitiated;
            MainViewModel.SelectedTabChanged -= OnSelectedTabChanged;
        }
    }
}
