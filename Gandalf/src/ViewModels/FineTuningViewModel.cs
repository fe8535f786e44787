/*
 * Drives the fine-tuning screen, which holds the gain, sound-enhancer and tinnitus
 * sub-view-models, a header, a two-segment tab panel and a footer with reset and
 * add-or-save-favorite buttons. The constructor builds these parts, then calls UpdateModels.
 * UpdateModels re-reads the program name, gains, sound-enhancer and tinnitus state from the
 * hearing system and recomputes the footer buttons' enabled state, label and icon. Connectivity,
 * program-selection and instrument property events from the base class lead back into UpdateModels
 * or parts of it. User edits go out through SetGainInfo, SetSEFeature, ResetProgram and
 * AddOrSaveFavorite, and each of these re-evaluates the footer commands afterwards.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.Commands;
using Gandalf.Favorites;
using Gandalf.Home;
using Gandalf.Home.SmartAdjust;
using Gandalf.Managers.VolumeManager;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Factories;
using Gandalf.ViewModels.FineTuning;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using CyveZo.App.Model;
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.Gandalf.Extensions;

namespace Gandalf.ViewModels
{
    public class FineTuningViewModel : HIConnectedViewModel
    {
        /// <summary>
        /// Gain limits in steps. SetGainChanging and GainToSliderConverter derive their scale from
        /// these two values, so changing them rescales both.
        /// </summary>
        public const int MaxGain = 6;
        public const int MinGain = -6;

        private MvxCommand _resetButtonCommand;
        private MvxCommand _saveOrAddFavoriteButtonCommand;

        /// <summary>
        /// Decides on and performs either adding the current program as a favorite or saving
        /// changes to the active favorite. It is created in BuildPageViewModels.
        /// </summary>
        private CanAddFavoriteCommand _canAddFavorite;
        private string _gainTV;
        private bool _showGainTV;
        private bool _showTinnitusMenu;
        private string _currentProgramName;

        private HeaderViewModel _header;
        private GainInfo _currentGainInfo;
        readonly ISmartAdjustmentManager _smartManager;
        private readonly IFavoriteExecuter _favoriteExecuter;
        private readonly IMvxNavigationService _navigationService;


        public FooterViewModel FooterViewModel { get; private set; }
        public SEViewModel SoundEnhancer { get; private set; }
        public GainViewModel GainViewModel { get; private set; }
        public TSGViewModel TinnitusViewModel { get; private set; }
        public SegmentedViewModel TabPanel { get; private set; }
        public IMvxCommand CloseFineTuneCommand { get; private set; }

        public StringsIds Toast
        {
            get { return _toast; }
            set { _toast = value; RaisePropertyChanged(() => Toast); }
        }

        public string GainTV
        {
            get { return _gainTV; }
            set
            {
                SetProperty(ref _gainTV, value);
            }
        }

        public bool ShowGainTV
        {
            get { return _showGainTV; }
            set
            {
                SetProperty(ref _showGainTV, value);
            }
        }

        public bool ShowTinnitusMenu
        {
            get { return _showTinnitusMenu; }
            set
            {
                SetProperty(ref _showTinnitusMenu, value);
            }
        }
        /// <summary>
        /// A default StringsIds means no toast is shown, and ToastIt sets the toast back to this
        /// after its delay.
        /// </summary>
        private StringsIds _toast = new StringsIds();
        /// <summary>
        /// These footer buttons are cached by BuildPageViewModels so that CanReset and
        /// CanAddOrSaveFavorite can toggle their Enabled flag.
        /// </summary>
        private ToolbarButtonViewModel _resetButton;
        private ToolbarButtonViewModel _saveOrAddFavoriteButton;

        public FontStyle TitleFontStyle { get; set; } = SharedThemeManager.DarkTheme.FontStyles.Title;

        public string CurrentProgramName
        {
            get { return _currentProgramName; }
            set
            {
                SetProperty(ref _currentProgramName, value);
            }
        }


        public HeaderViewModel HeaderViewModel
        {
            get { return _header; }
            set
            {
                SetProperty(ref _header, value);
            }
        }

        public GainInfo CurrentGainInfo
        {
            get { return _currentGainInfo; }
            set
            {
                SetProperty(ref _currentGainInfo, value);
            }
        }

        /// <summary>
        /// True only when both instruments support BiCros. In that case the connection and charging
        /// checks look at the BiCros receiver alone.
        /// </summary>
        bool IsBiCrosFitting => hearingModel.CurrentHearingSystem.IsFeatureSupportedByBothInstruments(SupportedFeatures.BiCros);


        public FineTuningViewModel(
            IVolumeManager volumeManager,
            ISmartAdjustmentManager smartManager,
            IFavoriteExecuter favoriteExecuter,
            ITracker tracker,
            IMvxNavigationService navigationService)
            : base(volumeManager)
        {

            _smartManager = smartManager;
            _favoriteExecuter = favoriteExecuter;
            _navigationService = navigationService;

            // Sets the app-wide theme to dark while this screen is built; the toolbar buttons
            // below take their colors directly from DarkTheme.
            SharedThemeManager.Theme = SharedThemeManager.DarkTheme;

            SoundEnhancer = new SEViewModel(this);
            TinnitusViewModel = new TSGViewModel(this, tracker);
            GainViewModel = new GainViewModel(this, Tracker);

            HeaderViewModel = HeaderViewModelFactory.CreateHeader(new StringsIds(), ColorStyles.Dark).AddCloseButton(this);

            // Segment 0 is fine-tune and segment 1 is the tinnitus manager; UpdateTSG shows or
            // hides this panel.
            TabPanel = new SegmentedViewModel(new SegmentViewModel[]
                {
                    new SegmentViewModel {Title = new StringsIds("FineTuneSwitchButtonTitleFinetune")},
                    new SegmentViewModel {Title = new StringsIds("FineTuneSwitchButtonTitleTinnitusManager")},
                })
            {
                BackColor = PelnoDor.Empty
            };

            // Logs a sound-enhancer access once when the screen opens, and again each time the
            // user switches back to segment 0.
            Tracker.SoundEnhancerEvent()
                   .Accessed(ProgramManager.GetCurrentSelectedEnvironmentID(), (uint)ProgramManager.GetCurrentSelectedProgramIndex(),ProgramManager.IsInFavorite);

            TabPanel.SelectedIndexChanged += (object sender, EventArgs e) =>
            {
                if ((sender as SegmentedViewModel).SelectedIndex == 0)
                {
                    Tracker.SoundEnhancerEvent()
                           .Accessed(ProgramManager.GetCurrentSelectedEnvironmentID(), (uint)ProgramManager.GetCurrentSelectedProgramIndex(), ProgramManager.IsInFavorite);
                }
            };

            // Closes this screen through the navigation service; the lambda is async so the close
            // is awaited inside the command.
            CloseFineTuneCommand = new MvxCommand(async () =>
            {
                await _navigationService.Close(this);
            });

            // BuildPageViewModels must run before UpdateModels, because UpdateModels reads
            // FooterViewModel.ButtonList and, through CanReset, the cached buttons. In the reverse
            // order these are still null.
            BuildPageViewModels();
            UpdateModels();
        }

        /// <summary>
        /// Builds a dark-theme footer button whose icon tint is fully transparent (alpha 0) and
        /// whose Click runs the given command.
        /// </summary>
        private ToolbarButtonViewModel CreateToolbarButton(string icon, StringsIds title, IMvxCommand execute)
        {
            return new ToolbarButtonViewModel()
            {
                Icon = new IconViewModel()
                {
                    IconName = icon,
                    NormalColor = new PelnoDor() { Alpha = 0 },
                },
                Label = new LabelViewModel()
                {
                    Text = title,
                    FontStyle = SharedThemeManager.DarkTheme.FontStyles.Button1
                },
                NormalColor = SharedThemeManager.DarkTheme.Element,
                DisabledColor = SharedThemeManager.DarkTheme.SliderTrack,
                PressedColor = SharedThemeManager.DarkTheme.ElementContrast,
                DisabledSelectedColor = SharedThemeManager.DarkTheme.SliderTrack,
                Enabled = true,
                Click = execute
            };
        }

        /// <summary>
        /// Creates the favorite command and the footer, then caches the two buttons by position:
        /// ButtonList[0] is reset and ButtonList[1] is add-or-save, matching the order of the
        /// AddButtonNoColorStyle calls.
        /// </summary>
        private void BuildPageViewModels()
        {
            _canAddFavorite = new CanAddFavoriteCommand(Mvx.IoCProvider.Resolve<IFavoriteManager>(), ProgramManager, hearingModel, false);

            // The command fields are assigned inside the argument expressions, so both exist once
            // the chain returns. Each pairs an action with a can-execute check that also sets its
            // button's Enabled flag.
            FooterViewModel = FooterViewModelFactory
                              .CreateFooter(ColorStyles.Dark)
                              .AddButtonNoColorStyle(
                                  CreateToolbarButton(
                                      "icon_reset_s",
                                      new StringsIds("FineTuneButtonReset"),
                                      _resetButtonCommand = new MvxCommand(ResetProgram, CanReset)
                                  )
                              )
                              .AddButtonNoColorStyle(
                                  CreateToolbarButton(
                                      "icon_plus_s",
                                      new StringsIds("FineTuneButtonAddAFavorite"),
                                      _saveOrAddFavoriteButtonCommand = new MvxCommand(AddOrSaveFavorite, CanAddOrSaveFavorite)
                                  )
                              );

            _resetButton = FooterViewModel.ButtonList[0];
            _saveOrAddFavoriteButton = FooterViewModel.ButtonList[1];

            // MvvmCross then raises CanExecuteChanged on whichever thread calls
            // RaiseCanExecuteChanged, rather than dispatching it to the UI thread.
            _resetButtonCommand.ShouldAlwaysRaiseCECOnUserInterfaceThread = false;
            _saveOrAddFavoriteButtonCommand.ShouldAlwaysRaiseCECOnUserInterfaceThread = false;
        }


        #region Gain

        /// <summary>
        /// False while the paired instrument runs Satisfy, or when no instrument is connected.
        /// </summary>
        public bool GainEnabled
        {
            get { return !HearingSystem.GetPairedHearingInstrument().OngoingSatisfy && HearingSystem.AnyConnectedHearingInstruments(); }
        }

        /// <summary>
        /// Returns the gain of the best-available instrument alone, unlike GetSmallestGain, which
        /// takes per-band minimums.
        /// </summary>
        public GainInfo UpdateGainView => HearingSystem.GetHearingInstrumentWithBestAvailableState().GainInfo;

        /// <summary>
        /// Shows the gain readout while a slider moves and maps the slider value to a signed step
        /// count. Value 0.75 gives round(12 × 0.75) − 6 = 3, value 0 gives −6 and value 1 gives 6.
        /// </summary>
        public void SetGainChanging(GainType gaintype, float value)
        {
            ShowGainTV = true;
            GainTV = ((int)Math.Round(MaxGain * 2 * value) - MaxGain).ToString() ?? "";
        }

        #endregion

        #region Tinnitus

        /// <summary>
        /// Any change in instrument connectivity or in the selected program rebuilds the whole
        /// screen state.
        /// </summary>
        internal override void ConnectivityChanged(IHearingInstrument hearingInstrument)
        {
            UpdateModels();
        }

        internal override void ProgramSelectionChanged(object source, EventArgs args)
        {
            UpdateModels();
        }

        /// <summary>
        /// Refreshes every part from the current hearing system. CanReset and CanAddOrSaveFavorite
        /// are called for their side effect of setting the footer buttons' Enabled flag, and their
        /// results are discarded.
        /// </summary>
        void UpdateModels()
        {
            UpdateProgramName();
            UpdateGains();
            UpdateSE();
            UpdateTSG();
            CanReset();
            CanAddOrSaveFavorite();

            // With an active favorite, the second button reads Save with a check icon; otherwise
            // it offers to add a favorite with a plus icon.
            if (ProgramManager.Favorite != null)
            {
                FooterViewModel.ButtonList[1].Label.Text = new StringsIds("FavoriteDetailsButtonSave");
                FooterViewModel.ButtonList[1].Icon.IconName = "icon_check_s";
            }
            else
            {
                FooterViewModel.ButtonList[1].Label.Text = new StringsIds("FineTuneButtonAddAFavorite");
                FooterViewModel.ButtonList[1].Icon.IconName = "icon_plus_s";
            }
        }

        void UpdateProgramName()
        {
            CurrentProgramName = ProgramManager.ProgramName;
            HeaderViewModel.Title.Text = new StringsIds(UITestIDs.CurrentProgramName, CurrentProgramName);
        }


        /// <summary>
        /// Starts from a clone of the best-available instrument's gain, so lowering values here
        /// does not alter that instrument. It then takes each band's minimum over the other
        /// connected instruments; for example, Bass 3 on one side and −2 on the other gives Bass
        /// −2. While any instrument is charging, the best-available instrument's gain is returned
        /// unchanged.
        /// </summary>
        private GainInfo GetSmallestGain()
        {
            var bestAvailableState = HearingSystem.GetHearingInstrumentWithBestAvailableState();
            var smallestGainInfo = bestAvailableState.GainInfo.Clone();

            if (!HearingSystem.IsAnyHIsCharging())
            {
                foreach (var other in HearingSystem.GetConnectedHearingInstruments())
                {
                    if (other != bestAvailableState)
                    {
                        var otherGainInfo = other.GainInfo;
                        smallestGainInfo.Bass = Math.Min(smallestGainInfo.Bass, otherGainInfo.Bass);
                        smallestGainInfo.Middle = Math.Min(smallestGainInfo.Middle, otherGainInfo.Middle);
                        smallestGainInfo.Treble = Math.Min(smallestGainInfo.Treble, otherGainInfo.Treble);
                    }
                }
            }

            return smallestGainInfo;
        }


        void UpdateGains()
        {
            // Satisfy running on any connected instrument disables the gain controls, whatever the
            // connection or charging state.
            bool IsSatifyActive = HearingSystem.GetConnectedHearingInstruments().Any(best => best.OngoingSatisfy);

            GainViewModel.ModelGainInfo = GetSmallestGain();

            GainViewModel.SatifyInProgressVisible = IsSatifyActive;

            if (GainViewModel.SatifyInProgressVisible)
                GainViewModel.Enabled = false;
            else
                GainViewModel.Enabled = IsHIsConnected() && !IsHIsCharging();

            // Slider thumbs use the contrast color when enabled and the track color when disabled.
            foreach (var slider in GainViewModel.BassMiddleTrebleSliders)
                slider.Slider.ThumbColor = GainViewModel.Enabled ? SharedThemeManager.DarkTheme.ElementContrast : SharedThemeManager.DarkTheme.SliderTrack;
        }

        void UpdateSE()
        {
            SoundEnhancer.Update(ProgramManager, ChargingManager);
        }

        /// <summary>
        /// When no tinnitus-manager feature is enabled, the panel is hidden and forced back to
        /// segment 0, so the fine-tune content stays selected instead of a hidden tinnitus tab.
        /// </summary>
        void UpdateTSG()
        {
            if (HearingSystem.AnyEnabledHighLevelTinnitusManagerFeaturesForStdFeaturesPrograms())
            {
                TinnitusViewModel.ReflectUI(HearingSystem);
                TabPanel.Visible = true;
            }
            else
            {
                TabPanel.SelectedIndex = 0;
                TabPanel.Visible = false;
            }
        }
        #endregion

        /// <summary>
        /// Writes the same GainInfo to each side that is connected and not charging, while a
        /// charging or disconnected side keeps its old gain. The reset command is re-evaluated
        /// afterwards because the program may now differ from its fitted or favorite values.
        /// </summary>
        public void SetGainInfo(GainInfo info)
        {
            DelayHearingUpdates(() =>
            {
                var left = HearingSystem.Left;
                var right = HearingSystem.Right;

                if (left.State == HearingInstrumentState.Connected && left.BatteryChargingState == HIBatteryChargingState.None)
                    left.GainInfo = info;

                if (right.State == HearingInstrumentState.Connected && right.BatteryChargingState == HIBatteryChargingState.None)
                    right.GainInfo = info;

                _resetButtonCommand.RaiseCanExecuteChanged();
            });
        }

        /// <summary>
        /// Sets a named sound-enhancer feature on each connected side's selected program; unlike
        /// SetGainInfo, this does not check charging state.
        /// </summary>
        public void SetSEFeature(string feature, string value)
        {
            DelayHearingUpdates(() =>
            {
                var left = HearingSystem.Left;
                var right = HearingSystem.Right;

                if (left.State == HearingInstrumentState.Connected)
                    left.SelectedProgram.SetCurrentFeatureValueForFeatureWithName(feature, value, true);

                if (right.State == HearingInstrumentState.Connected)
                    right.SelectedProgram.SetCurrentFeatureValueForFeatureWithName(feature, value, true);

                _resetButtonCommand.RaiseCanExecuteChanged();
            });
        }


        /// <summary>
        /// For a BiCros fitting only the receiver counts; otherwise any connected instrument is
        /// enough.
        /// </summary>
        bool IsHIsConnected()
        {
            if (IsBiCrosFitting)
            {
                return HearingSystem.IsBiCrosReceiverConnected();
            }

            return HearingSystem.AnyConnectedHearingInstruments();
        }

        /// <summary>
        /// Uses the same split as IsHIsConnected: receiver charging for BiCros, and otherwise the
        /// hearing system's own charging check.
        /// </summary>
        bool IsHIsCharging()
        {
            if (IsBiCrosFitting)
            {
                return HearingSystem.IsBiCrosReceiverCharging();
            }

            return HearingSystem.IsHIsCharging();
        }


        /// <summary>
        /// Inside a favorite, reapplying the favorite restores its stored settings. Outside one,
        /// each connected instrument's selected program returns to fitted values, and the toast
        /// appears only if at least one instrument was connected.
        /// </summary>
        public void ResetProgram()
        {
            DelayHearingUpdates(() =>
            {
                if (ProgramManager.IsInFavorite)
                {
                    _favoriteExecuter.ApplyFavorite(ProgramManager.Favorite, FavoriteOrigin.UserInteraction);
                    ToastIt(new StringsIds("FineTuneToastReset"));
                }
                else
                {
                    foreach (var hearingInstrument in HearingSystem.GetConnectedHearingInstruments())
                    {
                        hearingInstrument.ResetSelectedProgramToFittedValues(true);
                    }
                    if (HearingSystem.GetConnectedHearingInstruments().Count > 0)
                    {
                        ToastIt(new StringsIds("FineTuneToastReset"));
                    }
                }

                Tracker.SoundEnhancerEvent().Reset(1, 1, ProgramManager.IsInFavorite);
            });
        }

        public bool CanReset()
        {
            bool result = GetCanResetResult();
            _resetButton.Enabled = result;
            return result;
        }

        /// <summary>
        /// Reset is offered only when instruments are connected and not charging and something
        /// differs from the baseline. The baseline is the favorite's stored settings when in a
        /// favorite, and otherwise the best-available instrument's fitted values.
        /// </summary>
        public bool GetCanResetResult()
        {
            if (!IsHIsConnected() || IsHIsCharging())
                return false;

            if (ProgramManager.IsInFavorite)
                return ProgramManager.HasHIChangedFromFavorite();

            return !HearingSystem.GetHearingInstrumentWithBestAvailableState().IsSelectedProgramAtFittedValues();
        }

        /// <summary>
        /// In a favorite, this saves over it only when the command allows it, then refreshes the
        /// screen and both commands and shows a toast naming the program. Outside a favorite, the
        /// command runs with no CanExecute check or refresh here.
        /// </summary>
        public void AddOrSaveFavorite()
        {
            if (ProgramManager.IsInFavorite)
            {
                if (_canAddFavorite.CanExecute())
                {
                    _canAddFavorite.Execute();
                    UpdateModels();

                    _saveOrAddFavoriteButtonCommand.RaiseCanExecuteChanged();
                    _resetButtonCommand.RaiseCanExecuteChanged();

                    ToastIt(new StringsIds(UITestIDs.ToastFavoriteSave, $"{ProgramManager.ProgramName} was updated with the current settings"));
                }
            }
            else
                _canAddFavorite.Execute();
        }

        /// <summary>
        /// Mirrors CanReset: the result also drives the add-or-save button's Enabled flag.
        /// </summary>
        public bool CanAddOrSaveFavorite()
        {
            bool result = _canAddFavorite.CanExecute();
            _saveOrAddFavoriteButton.Enabled = result;
            return result;
        }

        int _id = 0;

        /// <summary>
        /// Shows a message for two seconds, and _id tags each call so that only the latest one
        /// clears the toast. For example, toast A at 0 s gets id 1 and toast B at 1 s gets id 2; at
        /// 2 s, A sees 1 ≠ 2 and leaves B, which clears itself at 3 s.
        /// </summary>
        private async void ToastIt(StringsIds message)
        {
            _id++;
            int idNow = _id;
            Toast = message;
            await Task.Delay(2000);
            if (idNow == _id)
                Toast = new StringsIds();

        }

        /// <summary>
        /// Base handling runs first. A GainInfo change from an instrument triggers a full refresh,
        /// and a feature-value change refreshes only the sound-enhancer and tinnitus parts. Any
        /// property change from any sender re-evaluates both footer commands.
        /// </summary>
        internal override void HearingSystemPropertyListener(object sender, PropertyChangedEventArgs pce)
        {
            base.HearingSystemPropertyListener(sender, pce);

            if (sender is IHearingInstrument)
            {
                if (pce.PropertyName == "GainInfo")
                {
                    UpdateModels();
                }
                if (pce.PropertyName == "CurrentFeatureValuesChanged")
                {
                    UpdateSE();
                    UpdateTSG();
                }
            }

            _resetButtonCommand.RaiseCanExecuteChanged();
            _saveOrAddFavoriteButtonCommand.RaiseCanExecuteChanged();
        }
    }

    /// <summary>
    /// Maps each band's gain to a slider position as (24 + gain) / 48 with the current limits: gain
    /// 0 gives 0.5, 6 gives 0.625 and −6 gives 0.375.
    /// </summary>
    public class GainToSliderConverter
    {
        public float Bass { get; private set; }
        public float Treble { get; private set; }
        public float Middle { get; private set; }

        public GainToSliderConverter(GainInfo GainInfo)
        {
            Bass = (2 * (FineTuningViewModel.MaxGain - FineTuningViewModel.MinGain) + GainInfo.Bass) / (4f * (FineTuningViewModel.MaxGain - FineTuningViewModel.MinGain));
            Treble = (2 * (FineTuningViewModel.MaxGain - FineTuningViewModel.MinGain) + GainInfo.Treble) / (4f * (FineTuningViewModel.MaxGain - FineTuningViewModel.MinGain));
            Middle = (2 * (FineTuningViewModel.MaxGain - FineTuningViewModel.MinGain) + GainInfo.Middle) / (4f * (FineTuningViewModel.MaxGain - FineTuningViewModel.MinGain));
        }
    }
}
