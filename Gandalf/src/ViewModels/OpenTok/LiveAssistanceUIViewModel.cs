/*
 * Holds the display state for a live assistance call screen: call buttons, status labels, and the
 * progress and outcome of a remote install or calibration. UpdateProgress refreshes which
 * hearing-instrument sides are shown and rebuilds the percentage label. Setting InstallResult ends
 * the in-progress state and builds the outcome label and icon. RemoteFittingAction picks the
 * wording for both: update strings for installUpgrade and calibration strings for any other value.
 * It should therefore be set before progress or a result arrives.
 */
using Gandalf.Managers.CloudManager;
using Gandalf.ViewModels.Base;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;
using Gandalf.ViewModels.Common;
using Gandalf.Classes;
using MvvmCross.Navigation;

namespace Gandalf.ViewModels.OpenTok
{
    public class LiveAssistanceUIViewModel : BaseViewModel
    {
        private static readonly ILogger logger = LogProvider.LogManager.GetLogger<LiveAssistanceUIViewModel>();

        public ButtonViewModel AudioButton { get; set; }
        public ButtonViewModel VideoButton { get; set; }
        public ButtonViewModel EndCallButton { get; set; }
        public ButtonViewModel ChatButton { get; set; }

        public IconViewModel InstallResultIcon { get; set; }

        public LabelViewModel ProgressLabel { get; set; }
        public LabelViewModel InfoDialogLabel { get; set; }
        public LabelViewModel ErrorMessageLabel { get; set; }
        public LabelViewModel InstallResultLabel { get; set; }
        public LabelViewModel InfoTextLabel { get; set; }

        public PelnoDor ProgressBarTintColor { get; set; }

        public RemoteFittingAction RemoteFittingAction { get; set; }

        private float _installProgressSliderValue;

        /// <summary>
        /// Any write, even of an unchanged value, marks an install as in progress; SetProperty then
        /// stores the value and notifies.
        /// </summary>
        public float InstallProgressSliderValue
        {
            get
            {
                return _installProgressSliderValue;
            }
            set
            {
                InstallInProgress = true;
                SetProperty(ref _installProgressSliderValue, value);
            }
        }

        public bool IsShowInfoDialog { get; set; }

        public bool SpinnerIsActive { get; set; }

        /// <summary>
        /// Turned on by the slider setter and off by the InstallResult setter; as a plain
        /// auto-property it does not go through SetProperty.
        /// </summary>
        public bool InstallInProgress { get; set; }


        private bool _installResult;
        /// <summary>
        /// Either result ends the in-progress state. SetResultInfo runs before the value is stored,
        /// so the label and icon are ready when the change is announced.
        /// </summary>
        public bool InstallResult
        {
            get
            {
                return _installResult;
            }
            set
            {
                InstallInProgress = false;
                SetResultInfo(value);
                SetProperty(ref _installResult, value);
            }
        }

        /// <summary>
        /// Each read builds a new icon instance, as HCPIcon does too.
        /// </summary>
        public IconViewModel SpinnerIcon
        {
            get
            {
                return new IconViewModel
                {
                    IconName = "spinner_medium",
                    NormalColor = SharedThemeManager.LightTheme.Brand,
                    IsIndeterminate = true
                };
            }
        }

        public IconViewModel HCPIcon
        {
            get
            {
                return new IconViewModel
                {
                    IconName = "tele_hcp",
                };
            }
        }

        public bool RightHiEnabled { get; set; }
        public bool LeftHiEnabled { get; set; }

        private IHearingModel _hearingModel;
        /// <summary>
        /// The configuration last applied by SetLoadBarIcons, kept so repeated progress updates for
        /// the same sides skip the switch.
        /// </summary>
        private HearingSystemConfiguration _hearingSystemConfigurationUsedForLoadBarIcons;

        /// <summary>
        /// Starts with the spinner active and a connecting message. ProgressLabel,
        /// InstallResultLabel and InstallResultIcon stay unset until progress or a result arrives.
        /// </summary>
        public LiveAssistanceUIViewModel(IHearingModel hearingModel, IMvxNavigationService navigationService) : base(navigationService)
        {
            _hearingModel = hearingModel;

            AudioButton = new ButtonViewModel { UITestID = UITestIDs.LiveAssistanceAudioButton };
            VideoButton = new ButtonViewModel { UITestID = UITestIDs.LiveAssistanceVideoButton };
            EndCallButton = new ButtonViewModel { UITestID = UITestIDs.LiveAssistanceEndCallButton };
            ChatButton = new ButtonViewModel { UITestID = UITestIDs.LiveAssistanceChatButton };
            SpinnerIsActive = true;

            InfoDialogLabel = new LabelViewModel
            {
                Text = new StringsIds("LiveAssistanceMessageMute"),
                FontStyle = SharedThemeManager.LightTheme.FontStyles.CaptionCentered,
            };

            ErrorMessageLabel = new LabelViewModel
            {
                Text = new StringsIds(),
                FontStyle = SharedThemeManager.LightTheme.FontStyles.BodyCentered,
            };
            InfoTextLabel = new LabelViewModel
            {
                Text = new StringsIds("LiveAssistanceConnectingLabel"),
                FontStyle = SharedThemeManager.LightTheme.FontStyles.BodyRight,
            };
            ProgressBarTintColor = SharedThemeManager.LightTheme.BackgroundDialog2;
        }

        /// <summary>
        /// percent is a fraction that is scaled by 100 for display; the side flags are updated
        /// before the label is rebuilt.
        /// </summary>
        public void UpdateProgress(float percent, HearingSystemConfiguration hearingSystemConfiguration)
        {
            SetLoadBarIcons(hearingSystemConfiguration);
            UpdateProgressLabel(percent);
        }

        private void UpdateProgressLabel(float percent)
        {
            // A new label is built on each call. Scaling truncates rather than rounds: 0.427 shows
            // 42 and 0.999 shows 99.
            ProgressLabel = new LabelViewModel
            {
                Text = this.RemoteFittingAction == RemoteFittingAction.installUpgrade ? new StringsIds("LiveAssistanceUpdating").Format((int)(percent * 100)) : new StringsIds("AssistLiveCallCalibrating").Format((int)(percent * 100)),
                FontStyle = SharedThemeManager.LightTheme.FontStyles.BodyCentered
            };
        }

        private void SetResultInfo(bool result)
        {
            // true always shows the completed text. false shows the update-failed text for
            // installUpgrade and the calibration-failed text for any other action.
            InstallResultLabel = new LabelViewModel
            {
                Text = result ? new StringsIds("LiveAssistanceCompleted") : this.RemoteFittingAction == RemoteFittingAction.installUpgrade ? new StringsIds("LiveAssistanceFailed") : new StringsIds("AssistLiveCallCalibratingFailed"),
                FontStyle = SharedThemeManager.LightTheme.FontStyles.BodyLeft,
            };

            // A check icon in the success colour for true, the other icon in the alert colour for
            // false.
            InstallResultIcon = new IconViewModel
            {
                IconName = result ? "icon_dot_check_selected_s" : "icon_dot_denei_selected_m",
                NormalColor = result ? SharedThemeManager.LightTheme.Success : SharedThemeManager.LightTheme.Alert,
                IsIndeterminate = true
            };
        }

        public void SetLoadBarIcons(HearingSystemConfiguration hearingSystemConfiguration)
        {
            // The same configuration as last time means the flags already match it.
            if (_hearingSystemConfigurationUsedForLoadBarIcons == hearingSystemConfiguration)
            {
                return;
            }
            _hearingSystemConfigurationUsedForLoadBarIcons = hearingSystemConfiguration;
            // Only Left, Right and Both change the flags; any other value is still cached but
            // leaves the previous flags unchanged.
            switch (hearingSystemConfiguration)
            {
                case HearingSystemConfiguration.Left:
                    RightHiEnabled = false;
                    LeftHiEnabled = true;
                    break;
                case HearingSystemConfiguration.Right:
                    RightHiEnabled = true;
                    LeftHiEnabled = false;
                    break;
                case HearingSystemConfiguration.Both:
                    RightHiEnabled = true;
                    LeftHiEnabled = true;
                    break;
            }
        }
    }
}
