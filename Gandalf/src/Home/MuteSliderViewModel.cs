/*
 * Holds the bindable state of one slider with a mute button: the inner SliderViewModel, the mute
 * flag and command, the muted and unmuted icons and tints, the side labels and visibility. Each
 * setter raises PropertyChanged only when the value changes, so assigning the same value again
 * does not refresh bindings. Enabled and Adjustable are also copied to the inner slider on every
 * assignment. Icons, tints and the command stay null until an owner assigns them, as
 * DeviceSliderPairViewModel does for icons and tints.
 */
using System.Windows.Input;
using Gandalf.Classes;
using Gandalf.Utils;
using Gandalf.ViewModels.Common;
using MvvmCross.ViewModels;

namespace Gandalf.Home
{
    public class MuteSliderViewModel : MvxViewModel
    {
        /// <summary>
        /// A fresh inner slider is created so Enabled and Adjustable can forward to it without a
        /// null check. Labels start empty and visible.
        /// </summary>
        public MuteSliderViewModel()
        {
            _slider = new SliderViewModel();
            _labelLeft = new StringsIds();
            _labelRight = new StringsIds();
            _labelsVisible = true;
        }

        public bool LabelsVisible
        {
            get { return _labelsVisible; }
            set
            {
                if (_labelsVisible != value)
                {
                    _labelsVisible = value;
                    RaisePropertyChanged(() => LabelsVisible);
                }
            }
        }

        private bool _mutedIconHidden;

        private IconViewModel _unmutedIcon;
        private PelnoDor _unmuteTint;

        private IconViewModel _mutedIcon;
        private PelnoDor _mutedTint;

        private bool _muted;
        private bool _enabled;
        private bool _adjustable;

        private SliderViewModel _slider;
        private ICommand _muteUnmuteCommand;

        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                // Forwarded before the change check, so the inner slider is updated even when this
                // value is unchanged, for example after Slider was replaced.
                Slider.Enabled = value;
                if (_enabled != value)
                {
                    _enabled = value;
                    RaisePropertyChanged(() => Enabled);
                }
            }
        }

        public bool Adjustable
        {
            get { return _adjustable; }
            set
            {
                // Same forwarding as Enabled: the inner slider is set on every assignment.
                Slider.Adjustable = value;
                if (_adjustable != value)
                {
                    _adjustable = value;
                    RaisePropertyChanged(() => Adjustable);
                }
            }
        }

        /// <summary>
        /// Replacing the slider does not copy Enabled or Adjustable onto the new one. They reach it
        /// only on the next assignment of those properties.
        /// </summary>
        public SliderViewModel Slider
        {
            get { return _slider; }
            set
            {
                if (_slider != value)
                {
                    _slider = value;
                    RaisePropertyChanged(() => Slider);
                }
            }
        }

        public bool MutedIconHidden
        {
            get
            {
                return _mutedIconHidden;
            }
            set
            {
                if (_mutedIconHidden != value)
                {
                    _mutedIconHidden = value;
                    RaisePropertyChanged(() => MutedIconHidden);
                }
            }
        }

        public IconViewModel UnmutedIcon
        {
            get { return _unmutedIcon; }
            set
            {
                if (_unmutedIcon != value)
                {
                    _unmutedIcon = value;
                    RaisePropertyChanged(() => UnmutedIcon);
                }
            }
        }

        public PelnoDor UnmuteTint
        {
            get { return _unmuteTint; }
            set
            {
                if (_unmuteTint != value)
                {
                    _unmuteTint = value;
                    RaisePropertyChanged(() => UnmuteTint);
                }
            }
        }

        public IconViewModel MutedIcon
        {
            get { return _mutedIcon; }
            set
            {
                if (_mutedIcon != value)
                {
                    _mutedIcon = value;
                    RaisePropertyChanged(() => MutedIcon);
                }
            }
        }

        public PelnoDor MutedTint
        {
            get { return _mutedTint; }
            set
            {
                if (_mutedTint != value)
                {
                    _mutedTint = value;
                    RaisePropertyChanged(() => MutedTint);
                }
            }
        }

        /// <summary>
        /// Only stores the state. Writing mute to a device is left to the owner, which sets this
        /// after sending its mute command.
        /// </summary>
        public bool Muted
        {
            get { return _muted; }
            set
            {
                if (_muted != value)
                {
                    _muted = value;
                    RaisePropertyChanged(() => Muted);
                }
            }
        }

        public ICommand MuteUnmuteCommand
        {
            get { return _muteUnmuteCommand; }
            set
            {
                if (_muteUnmuteCommand != value)
                {
                    _muteUnmuteCommand = value;
                    RaisePropertyChanged(() => MuteUnmuteCommand);
                }
            }
        }

        private StringsIds _labelLeft;
        public StringsIds LabelLeft
        {
            get { return _labelLeft; }
            set
            {
                // Compares with Equals on the incoming value rather than by reference, so an equal
                // label raises no notification.
                if (!value.Equals(_labelLeft))
                {
                    _labelLeft = value;
                    RaisePropertyChanged(() => LabelLeft);
                }
            }
        }

        private StringsIds _labelRight;
        public StringsIds LabelRight
        {
            get { return _labelRight; }
            set
            {
                if (!value.Equals(_labelRight))
                {
                    _labelRight = value;
                    RaisePropertyChanged(() => LabelRight);
                }
            }
        }

        /// <summary>
        /// By default the left label shows and the right one is hidden.
        /// </summary>
        private bool _visibleLeftLabel = true;
        public bool VisibleLeftLabel
        {
            get { return _visibleLeftLabel; }
            set
            {
                if (_visibleLeftLabel != value)
                {
                    _visibleLeftLabel = value;
                    RaisePropertyChanged(() => VisibleLeftLabel);
                }
            }
        }

        private bool _visibleRightLabel = false;
        public bool VisibleRightLabel
        {
            get { return _visibleRightLabel; }
            set
            {
                if (_visibleRightLabel != value)
                {
                    _visibleRightLabel = value;
                    RaisePropertyChanged(() => VisibleRightLabel);
                }
            }
        }

        private bool _visible = true;

        /// <summary>
        /// Declared without a value but set to true in the constructor, unlike Muted, Enabled and
        /// Adjustable, which start false.
        /// </summary>
        private bool _labelsVisible;

        public bool Visible
        {
            get
            {
                return _visible;
            }
            // Only code in the same assembly can hide the slider. MvvmCross's SetProperty
            // compares, stores and raises the change in one step.
            internal set
            {
                SetProperty(ref _visible, value);
            }
        }
    }
}
