/*
 * Drives the pairing-flow screen for instruments paired in the iOS MFi settings. The constructor
 * wraps the pairing provider and helper functions in an MFiInfo object, which supplies all of the
 * screen's text. Initialize fills the labels and then starts a polling loop. Each tick awaits
 * MFiInfo.UpdateAsync, copies its values into the labels, title, description and side, and re-arms
 * a one-second timer. WillUnload sets a flag and stops the timer, so an update still in progress
 * ends without touching the screen. Continue raises a flow navigation event, and the secondary
 * button opens the MFi settings.
 */
using System;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.Managers.OpenUrlManager;
using Gandalf.PairingFlow.Interfaces;
using Gandalf.ViewModels.Common;
using DRANOZA.Xamarin.Font;
using H.Mobile;
using MvvmCross.Navigation;
using CyveZo.App.Model.PairingProvider;
using PairingFlowMfiSide = Gandalf.PairingFlow.ViewModels.PairingFlowViewModelParameters.PairingFlowMfiSide;

namespace Gandalf.PairingFlow.ViewModels
{
    /// <summary>
    /// Shows the instruments paired in the iOS MFi settings and refreshes their name and connection
    /// state every second.
    /// </summary>
    public class PairingFlowMfiViewModel : BasePairingFlowViewModel
    {
        private LabelViewModel _leftCircleText;
        private LabelViewModel _rightCircleText;

        private readonly IOpenUrlService _openUrlService;
        /// <summary>
        /// The only source of the displayed name, connection state, title, description and side. It
        /// is built once in the constructor and refreshed only by TimerExpired.
        /// </summary>
        private readonly MFiInfo _mFiInfo;

        private LabelViewModel _hearingInstrumentName;
        private LabelViewModel _hearingInstrumentConnectionState;

        private PairingFlowViewModelParameters.PairingFlowMfiSide _mfiSide;

        /// <summary>
        /// Set only by WillUnload. A StopTimer call cannot cancel an UpdateAsync that is already
        /// being awaited, so TimerExpired checks this flag after the await.
        /// </summary>
        private bool _isUnloaded;

        public LabelViewModel HearingInstrumentName
        {
            get => _hearingInstrumentName;
            protected set => SetProperty(ref _hearingInstrumentName, value);
        }

        public LabelViewModel HearingInstrumentConnectionState
        {
            get => _hearingInstrumentConnectionState;
            protected set => SetProperty(ref _hearingInstrumentConnectionState, value);
        }

        public PairingFlowMfiSide MfiSide
        {
            get => _mfiSide;
            protected set => SetProperty(ref _mfiSide, value);
        }

        /// <summary>
        /// Built on the first read and cached in the backing field. Later reads return the same
        /// instance, in white text, centred and bold.
        /// </summary>
        public LabelViewModel LeftCircleText => _leftCircleText ??= new LabelViewModel
        {
            Text = new StringsIds("ProgramItemTopLeftLetter"),
            FontStyle = SharedThemeManager.LightTheme.FontStyles.PairingFlowRegularText.Colored(PelnoDor.WhiteColor),
        }.CenterAligned().Bolded();

        public LabelViewModel RightCircleText => _rightCircleText ??= new LabelViewModel
        {
            Text = new StringsIds("ProgramItemTopRightLetter"),
            FontStyle = SharedThemeManager.LightTheme.FontStyles.PairingFlowRegularText.Colored(PelnoDor.WhiteColor),
        }.CenterAligned().Bolded();

        public PairingFlowMfiViewModel(
            IMvxNavigationService navigationService,
            IPairingFlowManager pairingFlowManager,
            IOpenUrlService openUrlService,
            IPairingProvider pairingProvider,
            IPairingFlowHelperFunctions pairingFlowHelperFunctions)
                : base(navigationService, pairingFlowManager)
        {
            // Only this dependency is null-checked here. The others go to the base class and
            // MFiInfo unchecked.
            _openUrlService = openUrlService ?? throw new ArgumentNullException(nameof(openUrlService));
            _mFiInfo = new MFiInfo
            (
                pairingProvider,
                pairingFlowHelperFunctions
            );
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            // This fills the screen from whatever MFiInfo holds before its first update, so the
            // labels are not empty while that update is awaited.
            UpdateUi();
            // Calling TimerExpired directly runs the first refresh now and starts the one second
            // polling loop.
            TimerExpired();
        }

        public override void Prepare(PairingFlowViewModelParameters parameter)
        {
            base.Prepare(parameter);
            // Both actions are shown: Continue and the settings shortcut.
            PrimaryActionVisible = true;
            SecondaryActionVisible = true;
        }

        protected override ButtonViewModel CreatePrimaryButton(MvvmCross.Commands.IMvxCommand command, StringsIds text = null)
        {
            return base.CreatePrimaryButton(command, new StringsIds("EntryflowButtonContinue"));
        }

        protected override ButtonViewModel CreateSecondaryButton(MvvmCross.Commands.IMvxCommand command, StringsIds text = null)
        {
            return base.CreateSecondaryButton(command, new StringsIds("ErrorGettingGoToSettingsButtonText"));
        }

        protected override Task DoPrimaryCommand()
        {
            // Continue is hidden once it is tapped. The event is raised synchronously, and the
            // task returned is already complete.
            PrimaryActionVisible = false;

            this.PairingFlowManager.FlowNavigationEvents.RaiseUserTappedContinueToUseHearingAidsPairedInMFiSettings();

            return Task.CompletedTask;
        }

        protected override async Task DoSecondaryCommand()
        {
            // Settings can only be opened through the iOS service. On other platforms this does
            // nothing.
            if(_openUrlService is IIOSOpenUrlService iOSOpenUrlService)
            {
                await iOSOpenUrlService.OpenMFISettings();
            }
        }

        private void UpdateUi()
        {
            // The labels are rebuilt with new instances on every refresh rather than changed in
            // place. The name is bold, and both labels are left-aligned.
            HearingInstrumentName = new LabelViewModel
            {
                FontStyle = SharedThemeManager.LightTheme.FontStyles.PairingFlowRegularText,
                Text = _mFiInfo.HearingInstrumentName,
            }.Bolded().LeftAligned();

            HearingInstrumentConnectionState = new LabelViewModel
            {
                FontStyle = SharedThemeManager.LightTheme.FontStyles.PairingFlowRegularText,
                Text = _mFiInfo.ConnectionState,
            }.LeftAligned();

            // Title and Description are changed in place, unlike the two labels above, which are
            // replaced.
            Title.Text = _mFiInfo.Title;
            Description.Text = _mFiInfo.Description;
            MfiSide = _mFiInfo.MfiSide;
        }

        /// <summary>
        /// The timer is stopped while the update is awaited and restarted afterwards, so refreshes
        /// never overlap. Async void means any exception from UpdateAsync is not observed by any
        /// caller.
        /// </summary>
        protected override async void TimerExpired()
        {
            base.TimerExpired();

            StopTimer();
            await _mFiInfo.UpdateAsync();
            // If the screen was unloaded during the await, the method returns before the UI update
            // and before the timer restart, so polling ends for good.
            if (_isUnloaded)
            {
                return;
            }
            UpdateUi();
            // The timer is re-armed only after a successful update. If UpdateAsync throws, this
            // line is never reached and polling stops.
            StartTimer(TimeSpan.FromSeconds(1));
        }

        public override void WillUnload()
        {
            base.WillUnload();
            // The flag covers an update already in progress, and StopTimer cancels any tick that
            // is pending.
            _isUnloaded = true;
            StopTimer();
        }
    }
}
