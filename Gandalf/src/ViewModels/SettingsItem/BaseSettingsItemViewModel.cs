/*
 * Abstract base for one settings row. The constructor checks which settings interfaces the
 * supplied item also implements and caches each answer as a flag plus a typed reference. It then
 * builds labels, icon, switch and slider view models only for the capabilities present, and
 * finally computes visibility. Switch changes and slider touch-up events go to the abstract
 * SwitchValueChanged and SliderValueChanged hooks together with the settings object, for
 * subclasses to handle. Fonts and colors all come from SharedThemeManager.LightTheme.
 */
using System;
using MvvmCross.ViewModels;
using MvvmCross.Commands;
using Gandalf.ViewModels.Common;
using Gandalf.Classes;
using CyveZo.App.Accessory.Settings;
using CyveZo.App.Common.Logging;

namespace Gandalf.ViewModels.SettingsItem
{
    public abstract class BaseSettingsItemViewModel : MvxViewModel
    {
        /// <summary>
        /// Static, so a single logger is shared by every instance of every subclass.
        /// </summary>
        protected static readonly ILogger Logger = LogProvider.LogManager.GetLogger<BaseSettingsItemViewModel>();
        private LabelViewModel _header;
        private LabelViewModel _description;
        private IconViewModel _icon;
        private SwitchViewModel _switch;
        private SeekBarViewModel _slider;
        private LabelViewModel _leftSliderLabel;
        private LabelViewModel _rightSliderLabel;
        private bool _sliderVisible;
        private bool _switchVisbile;
        private readonly IHeaderSettingsItem _targetSettings;

        #region Properties

        public LabelViewModel Header
        {
            get => _header;
            set => SetProperty(ref _header, value);
        }

        public LabelViewModel Description {
            get => _description;
            set => SetProperty(ref _description, value);
        }

        public IconViewModel Icon {
            get => _icon;
            set => SetProperty(ref _icon, value);
        }

        public SwitchViewModel Switch {
            get => _switch;
            set => SetProperty(ref _switch, value);
        }

        public LabelViewModel LeftSliderLabel { get => _leftSliderLabel;
            set => SetProperty(ref _leftSliderLabel, value);
        }

        public LabelViewModel RightSliderLabel {
            get => _rightSliderLabel;
            set => SetProperty(ref _rightSliderLabel, value);
        }

        public SeekBarViewModel Slider { get => _slider;
            set => SetProperty(ref _slider, value);
        }

        public bool SliderVisible {
            get => _sliderVisible;
            set => SetProperty(ref _sliderVisible, value);
        }

        public bool SwitchVisible {
            get => _switchVisbile;
            set => SetProperty(ref _switchVisbile, value);
        }

        public PelnoDor SliderLabelBackgroundColor { get => SharedThemeManager.LightTheme.Background3; }
        
        /// <summary>
        /// In each tuple, the typed reference is null whenever the flag is false, so callers test
        /// the flag before touching the reference.
        /// </summary>
        public (bool HasSwitch, ISwitchSettings switchSetting) SwitchSetting { get; }
        public (bool HasSlider, ISliderSettings sliderSetting) SliderSetting { get; }
        public (bool HasIcon, IIconSettingsItem iconSetting) IconSetting { get;  }
        
        /// <summary>
        /// The HasSlider test short-circuits before sliderSetting is dereferenced. Only the left
        /// text is checked, so a non-null left text turns on both labels.
        /// </summary>
        public bool SliderLabelsOn => SliderSetting.HasSlider && SliderSetting.sliderSetting.SliderLeftText != null;

        #endregion

        protected BaseSettingsItemViewModel(IHeaderSettingsItem targetSettings)
        {
            _targetSettings = targetSettings;
            // `is` and `as` on the same object: an item implementing ISwitchSettings yields (true,
            // item), and any other item yields (false, null).
            SwitchSetting = (_targetSettings is ISwitchSettings, _targetSettings as ISwitchSettings);
            SliderSetting = (_targetSettings is ISliderSettings, _targetSettings as ISliderSettings);
            IconSetting = (_targetSettings is IIconSettingsItem, _targetSettings as IIconSettingsItem);
            // Order matters: the tuples above must be set first. SetupSlider reads SliderLabelsOn,
            // and SetVisibility runs last so it sees the finished state.
            SetupLabels();
            SetupIcon();
            SetupSwitch();
            SetupSlider();
            SetVisibility();
        }

        #region Visibility

        /// <summary>
        /// Protected and non-virtual, so subclasses can rerun it, for example after a switch
        /// change. It reads SwitchValue from the settings object, not from the Switch view model.
        /// </summary>
        protected void SetVisibility()
        {
            // True when there is no switch, when the switch is not a toggle setting, or when the
            // toggle is on. A toggle setting with SwitchValue false therefore hides the slider
            // even if HasSlider is true.
            bool switchIsOn = !SwitchSetting.HasSwitch || !SwitchSetting.switchSetting.IsToggleSetting || SwitchSetting.switchSetting.SwitchValue;
            SliderVisible = switchIsOn && SliderSetting.HasSlider;
            // Switch visibility depends only on whether the item has a switch, never on its value.
            SwitchVisible = SwitchSetting.HasSwitch;
        }

        #endregion
        #region Labels
        private void SetupLabels()
        {
            Header = new LabelViewModel
            {
                Text = _targetSettings.HeaderText,
                FontStyle = SharedThemeManager.LightTheme.FontStyles.SettingsHeader
            };
            
            Description = new LabelViewModel
            {
                Text = _targetSettings.DescriptionText,
                FontStyle = SharedThemeManager.LightTheme.FontStyles.SettingsDescription,
                DisabledColor = SharedThemeManager.LightTheme.Divider
            };
        }
        #endregion
        #region Icons

        private void SetupIcon()
        {
            // Without an icon setting, Icon stays null.
            if (!IconSetting.HasIcon)
            {
                return;
            }
            Icon = new IconViewModel
            {
                IconName = IconSetting.iconSetting.IconName
            };
        }
        #endregion
        #region Switch

        private void SetupSwitch()
        {
            if (!SwitchSetting.HasSwitch)
            {
                return;
            }
            // The initial selection is copied from SwitchValue once, at construction.
            Switch = new SwitchViewModel
            {
                Enabled = true,
                SelectedValue = SwitchSetting.switchSetting.SwitchValue
            };
            Switch.OnSelectedValueChanged += OnSwitchValueChanged;
        }

        private void OnSwitchValueChanged(object sender, bool value)
        {
            // If the sender is not a SwitchViewModel, the event is logged and dropped without
            // reaching the subclass hook.
            if (!(sender is SwitchViewModel switchVm))
            {
                Logger.Error("OnSwitchChanged called, but object types does not match");
                return;
            }
            // Passes the cached switch settings from the constructor along with the new value.
            SwitchValueChanged(switchVm, SwitchSetting.switchSetting, value);
        }

        protected abstract void SwitchValueChanged(SwitchViewModel switchViewModel, ISwitchSettings switchSetting, bool value);

        #endregion
        #region Slider

        private void SetupSlider()
        {
            if (!SliderSetting.HasSlider)
            {
                return;
            }
            // The range, step and starting position come from the settings item; thumb and stroke
            // sizes are fixed here.
            Slider = new SeekBarViewModel
            {
                ThumbColor = SharedThemeManager.LightTheme.Brand,
                ThumbSize = 25.0f,
                ThumbStrokeColor = SharedThemeManager.LightTheme.Background,
                ThumbStrokeSize = 2.5f,
                ProgressBackgroundColor = SharedThemeManager.LightTheme.BackgroundDialog2,
                ProgressColor = SharedThemeManager.LightTheme.Brand,
                Enabled = true,
                MinValue = SliderSetting.sliderSetting.SliderMinValue,
                MaxValue = SliderSetting.sliderSetting.SliderMaxValue,
                Increment = SliderSetting.sliderSetting.SliderIncrement,
                Progress = SliderSetting.sliderSetting.SliderValue
            };
            // Without left text, both slider labels stay null.
            if (SliderLabelsOn)
            {
                LeftSliderLabel = new LabelViewModel
                {
                    Text = SliderSetting.sliderSetting.SliderLeftText,
                    FontStyle = SharedThemeManager.LightTheme.FontStyles.TextCenterSmall
                };
                RightSliderLabel = new LabelViewModel
                {
                    Text = SliderSetting.sliderSetting.SliderRightText,
                    FontStyle = SharedThemeManager.LightTheme.FontStyles.TextCenterSmall
                };
            }
            // Only OnSliderTouchUp is wired to the hook; no other slider event is subscribed here.
            Slider.OnSliderTouchUp += OnSliderValueChanged;
        }

        private void OnSliderValueChanged(object sender, int value)
        {
            // A sender that is not a SeekBarViewModel is logged and ignored.
            if (!(sender is SeekBarViewModel seekBar))
            {
                Logger.Error("OnSliderChanged called, but object types does not match");
                return;
            }
            SliderValueChanged(seekBar, SliderSetting.sliderSetting, value);
        }

        protected abstract void SliderValueChanged(SeekBarViewModel sliderViewModel, ISliderSettings sliderSetting, int value);

        #endregion
    }
}
