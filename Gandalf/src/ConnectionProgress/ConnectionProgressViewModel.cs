/*
 * Combines the left and right device progress models into one connection picture with a success
 * check mark, a status label and a progress value. It listens to each side's PropertyChanged and
 * sets Success only while both sides report ConnectionSucceeded; ShowCheckMark additionally needs
 * EnableCheckMark. Listening starts in the constructor when autoUpdate is true, is renewed
 * whenever the view appears, and stops when it disappears. HideErrors is passed on to both sides.
 */
using Gandalf.Classes;
using Gandalf.ViewModels.Common;
using MvvmCross.ViewModels;
using System.ComponentModel;

namespace Gandalf.ConnectionProgress
{
    public class ConnectionProgressViewModel : MvxViewModel
    {
        private bool enableCheckMark;

        private bool success;

        private bool displayProgress;

        private int progress;

        /// <summary>
        /// Set directly in the constructor, so no change notification is raised for the initial
        /// color.
        /// </summary>
        private PelnoDor progressColor;

        private LabelViewModel progressStatusLabel;

        /// <summary>
        /// Default check-mark icon in the theme's success color; it can be replaced through
        /// CheckMark.
        /// </summary>
        private IconViewModel checkMark = new IconViewModel()
        {
            IconName = "con_middle_person_check",
            NormalColor = SharedThemeManager.LightTheme.Success
        };

        public ConnectionProgressViewModel(bool autoUpdate = true)
        {
            LeftDeviceProgressViewModel = new DeviceConnectionProgressViewModel(ConnectionSide.Left);
            RightDeviceProgressViewModel = new DeviceConnectionProgressViewModel(ConnectionSide.Right);

            progressColor = SharedThemeManager.LightTheme.BackgroundDialog3;
            // Starts with empty status text under the ConnectionProgress test id; SetStatusText
            // later swaps in a whole new label.
            ProgressStatusLabel = CreateDefaultProgressStatusLabel(new StringsIds(UITestIDs.ConnectionProgress, string.Empty));

            // With autoUpdate false, Success stays false until ViewAppearing attaches the
            // handlers.
            if (autoUpdate)
            {
                AttachEventHandlers();
            }
        }

        LabelViewModel CreateDefaultProgressStatusLabel(StringsIds text = null)
            => new LabelViewModel()
            {
                FontStyle = SharedThemeManager.LightTheme.FontStyles.ProgressSmall,
                Text = text
            };

        public DeviceConnectionProgressViewModel LeftDeviceProgressViewModel { get; }

        public DeviceConnectionProgressViewModel RightDeviceProgressViewModel { get; }

        public bool EnableCheckMark
        {
            get { return enableCheckMark; }
            set
            {
                if (value != enableCheckMark)
                {
                    enableCheckMark = value;
                    RaisePropertyChanged(() => (EnableCheckMark) );
                    // ShowCheckMark has no setter, so each of its two inputs raises its change by
                    // hand.
                    RaisePropertyChanged(() => ShowCheckMark);
                }
            }
        }

        public IconViewModel CheckMark
        {
            get => checkMark;
            set => SetProperty(ref checkMark, value);
        }

        public bool ShowCheckMark
        {
            get { return EnableCheckMark && Success; }
        }

        public bool Success
        {
            get { return success; }
            set
            {
                if (value != success)
                {
                    success = value;
                    RaisePropertyChanged(() => (Success) );
                    RaisePropertyChanged(() => ShowCheckMark);
                }
            }
        }

        public bool DisplayProgress
        {
            get { return displayProgress; }
            set
            {
                if (value != displayProgress)
                {
                    displayProgress = value;
                    RaisePropertyChanged(() => (DisplayProgress) );
                }
            }
        }

        public int Progress
        {
            get { return progress; }
            set
            {
                // Unlike most properties here, Progress and ProgressColor notify on every
                // assignment, even when the value is unchanged.
                this.progress = value;
                this.RaisePropertyChanged(() => this.Progress);
            }
        }

        public PelnoDor ProgressColor
        {
            get { return progressColor; }
            set
            {
                this.progressColor = value;
                this.RaisePropertyChanged(() => this.ProgressColor);
            }
        }

        public LabelViewModel ProgressStatusLabel
        {
            get { return progressStatusLabel; }
            private set
            {
                this.progressStatusLabel = value;
                this.RaisePropertyChanged(() => this.ProgressStatusLabel);
            }
        }

        public bool HideErrors
        {
            // Reads true if either side hides errors; assigning writes the same value to both, so
            // after a set the two agree.
            get { return LeftDeviceProgressViewModel.HideErrors || RightDeviceProgressViewModel.HideErrors; }
            set
            {
                LeftDeviceProgressViewModel.HideErrors = value;
                RightDeviceProgressViewModel.HideErrors = value;
            }
        }

        public void SetStatusText(StringsIds text)
        {
            // A new label object is built each time, so bindings see a ProgressStatusLabel change
            // rather than a Text change.
            ProgressStatusLabel = CreateDefaultProgressStatusLabel(text);
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();

            // Detaching first keeps the handler from being added twice when the constructor
            // already attached it or the view appears again.
            DetachEventHandlers();
            AttachEventHandlers();
        }

        public override void ViewDisappeared()
        {
            base.ViewDisappeared();

            DetachEventHandlers();
        }

        public void ResetState()
        {
            // With handlers attached, these writes make Success false, because neither side is
            // ConnectionSucceeded any longer.
            LeftDeviceProgressViewModel.Status = ConnectionStatus.Connecting;
            RightDeviceProgressViewModel.Status = ConnectionStatus.Connecting;
        }

        private void AttachEventHandlers()
        {
            LeftDeviceProgressViewModel.PropertyChanged += OnDeviceConnectionProgressViewModelPropertyChanged;
            RightDeviceProgressViewModel.PropertyChanged += OnDeviceConnectionProgressViewModelPropertyChanged;
        }

        private void DetachEventHandlers()
        {
            LeftDeviceProgressViewModel.PropertyChanged -= OnDeviceConnectionProgressViewModelPropertyChanged;
            RightDeviceProgressViewModel.PropertyChanged -= OnDeviceConnectionProgressViewModelPropertyChanged;
        }

        private void OnDeviceConnectionProgressViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Status changes matter; other side properties such as HideErrors or the icon
            // models are ignored.
            if (e.PropertyName.Equals(nameof(DeviceConnectionProgressViewModel.Status)))
            {
                // Both sides must succeed, so in a single-side setup where the other side is
                // NotAvailable, Success and the check mark stay false.
                Success = LeftDeviceProgressViewModel.Status == ConnectionStatus.ConnectionSucceeded && RightDeviceProgressViewModel.Status == ConnectionStatus.ConnectionSucceeded;
            }
        }
    }
}
