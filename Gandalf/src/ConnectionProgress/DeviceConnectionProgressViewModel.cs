/*
 * Models one hearing aid in the connection picture: its side, a ConnectionStatus, the hearing-aid
 * icon, the connection line icon and an error alert. Visible, Error and ErrorVisible are derived
 * from Status and HideErrors. Every Status change rebuilds the line icon and raises those derived
 * properties. The line icon depends on Status, AnimatingConnectionLines, Side and the hearing-aid
 * icon's color, and every rebuild goes through SetConnectionLineIconModelFromStatus.
 */
using Gandalf.Classes;
using Gandalf.ViewModels.Common;
using MvvmCross.ViewModels;

namespace Gandalf.ConnectionProgress
{
    public class DeviceConnectionProgressViewModel : MvxViewModel
    {
        private ConnectionSide side;
        private bool animatingConnectionLines;
        private ConnectionStatus status;
        private IconViewModel hearingAidIconModel;
        private IconViewModel connectionLineIconModel;
        private AnimatedAlertViewModel connectionErrorAlertModel;
        private bool hideErrors;

        /// <summary>
        /// The parameterless form defaults to the left side.
        /// </summary>
        public DeviceConnectionProgressViewModel() : this(ConnectionSide.Left)
        {
        }

        public DeviceConnectionProgressViewModel(ConnectionSide side)
        {
            Side = side;
            AnimatingConnectionLines = false;
            Status = ConnectionStatus.Connecting;
            ConnectionErrorAlertModel = new AnimatedAlertViewModel();
            // Any line icon built by the Status setter above had no hearing-aid icon to take its
            // color from; the call below rebuilds it with this icon's color.
            HearingAidIconModel = CreateHearingAidIcon(side);
            SetConnectionLineIconModelFromStatus(Status);
        }


        public ConnectionSide Side
        {
            get { return side; }
            set
            {
                if (value != side)
                {
                    side = value;
                    RaisePropertyChanged(() => (Side) );
                }
            }
        }

        public bool AnimatingConnectionLines
        {
            get { return animatingConnectionLines; }
            set
            {
                if (value != animatingConnectionLines)
                {
                    animatingConnectionLines = value;
                    RaisePropertyChanged(() => AnimatingConnectionLines);
                    // Toggling animation rebuilds the line icon, but it only changes the result
                    // for Connecting or ConnectionProgress.
                    UpdateDynamicContent();
                }
            }
        }

        /// <summary>
        /// NotAvailable hides the side; every other status, including ConnectionFailed, keeps it
        /// visible.
        /// </summary>
        public bool Visible
        {
            get { return status != ConnectionStatus.NotAvailable; }
        }

        public bool Error
        {
            get { return status == ConnectionStatus.ConnectionFailed; }
        }

        public bool ErrorVisible
        {
            // An error shows only for a visible, failed side whose errors are not hidden.
            get { return !HideErrors && Visible && Error; }
        }

        public ConnectionStatus Status
        {
            get { return status; }
            set
            {
                if (value != Status)
                {
                    status = value;
                    // The line icon is rebuilt before the notifications, so handlers reacting to
                    // Status already see the matching ConnectionLineIconModel.
                    UpdateDynamicContent();
                    RaisePropertyChanged(() => Status );
                    RaisePropertyChanged(() => Error);
                    RaisePropertyChanged(() => Visible);
                    RaisePropertyChanged(() => ErrorVisible);
                    RaisePropertyChanged(() => ConnectionLineIconModel );
                }
            }
        }

        public IconViewModel HearingAidIconModel
        {
            get { return hearingAidIconModel; }
            set
            {
                if (value != hearingAidIconModel)
                {
                    hearingAidIconModel = value;
                    RaisePropertyChanged(() => HearingAidIconModel );
                }
            }
        }

        public IconViewModel ConnectionLineIconModel
        {
            get { return connectionLineIconModel; }
            set
            {
                if (value != connectionLineIconModel)
                {
                    connectionLineIconModel = value;
                    RaisePropertyChanged(() => ConnectionLineIconModel );
                }
            }
        }

        public AnimatedAlertViewModel ConnectionErrorAlertModel
        {
            get { return connectionErrorAlertModel; }
            set
            {
                if (value != connectionErrorAlertModel)
                {
                    connectionErrorAlertModel = value;
                    RaisePropertyChanged(() => ConnectionErrorAlertModel );
                }
            }
        }

        public bool HideErrors
        {
            get { return hideErrors; }
            set
            {
                // SetProperty returns true only on a real change, so ErrorVisible is raised only
                // then.
                if (SetProperty(ref hideErrors, value))
                    RaisePropertyChanged(() => ErrorVisible);
            }
        }

        public void ApplyTintColor(PelnoDor tintColor)
        {
            // Rebuilds both icons. The hearing-aid icon takes the tint, and a non-animated line
            // icon picks up that tint through HearingAidIconModel; an animated line keeps its
            // fixed color.
            HearingAidIconModel = CreateHearingAidIcon(Side, tintColor);
            SetConnectionLineIconModelFromStatus(Status);
        }

        public void ResetTintColor() => ApplyTintColor(SharedThemeManager.LightTheme.Element);

        private static IconViewModel CreateHearingAidIcon(ConnectionSide side, PelnoDor? tintColor = null)
        {
            // Left yields con_hearingaid_left_m; any other side yields the _right_m icon.
            var iconPostFix = (side == ConnectionSide.Left) ? "_left_m" : "_right_m";

            return new IconViewModel() { IconName = "con_hearingaid" + iconPostFix, NormalColor = tintColor ?? SharedThemeManager.LightTheme.Element };
        }

        private void UpdateDynamicContent()
        {
            SetConnectionLineIconModelFromStatus(Status);
        }

        private void SetConnectionLineIconModelFromStatus(ConnectionStatus status)
        {
            string iconName;
            bool showAnimatedLines = false;

            // Maps status to the line icon. Succeeded gives a solid line, ConnectionProgress gives
            // progress_small, and failed, connecting and any other status give a dotted line. Only
            // ConnectionProgress and Connecting animate, and only when AnimatingConnectionLines is
            // true.
            switch (status)
            {
                case ConnectionStatus.ConnectionSucceeded:
                    iconName = "con_line_horizontal";
                    break;

                case ConnectionStatus.ConnectionProgress:
                    iconName = "progress_small";
                    showAnimatedLines = AnimatingConnectionLines;
                    break;

                case ConnectionStatus.ConnectionFailed:
                    iconName = "con_line_horizontal_dotted";
                    showAnimatedLines = false;
                    break;

                case ConnectionStatus.Connecting:
                    iconName = "con_line_horizontal_dotted";
                    showAnimatedLines = AnimatingConnectionLines;
                    break;

                default:
                    iconName = "con_line_horizontal_dotted";
                    break;
            }

            if (showAnimatedLines)
            {
                iconName = "progress_small";
                // The animated line plays 12 frames from index 1 over 2 seconds with flyback,
                // mirrored for the right side; its color does not follow the tint.
                ConnectionLineIconModel = new IconViewModel()
                {
                    IconName               = iconName,
                    NormalColor            = PelnoDor.FromHex("a0a0a0"),
                    Mirrored               = Side == ConnectionSide.Right,
                    Animated               = true,
                    AnimationImageBaseIndex= 1,
                    AnimationImageCount    = 12,
                    AnimationDuration      = 2.0f,
                    AnimationFlyback       = true,
                };
            }
            else
            {
                // A static line takes the hearing-aid icon's color, falling back to the theme
                // Element color when that icon does not exist yet; it is never mirrored.
                var color = HearingAidIconModel?.NormalColor ?? SharedThemeManager.LightTheme.Element;
                ConnectionLineIconModel = new IconViewModel() { IconName = iconName, NormalColor = color, Mirrored = false, Animated = false };
            }
        }
    }
}
