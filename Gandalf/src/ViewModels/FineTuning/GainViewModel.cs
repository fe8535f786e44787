/*
 * Drives three gain sliders for bass, middle and treble, each wrapped with a title and a level
 * label. A GainInfo assigned to ModelGainInfo is turned into slider positions and decides whether
 * the middle slider is listed. While a thumb moves, only its label changes. On release the slider
 * snaps to one of thirteen positions, and GainViewModel logs the old and new levels through the
 * tracker. It then writes the slider values back into the GainInfo and hands it to the
 * FineTuningViewModel. Enabling or disabling GainViewModel cascades to the listed sliders.
 */
using Gandalf.Classes;
using Gandalf.Home;
using Gandalf.ViewModels.Common;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using CyveZo.App.Model;
using CyveZo.App.Tracking;
using System.Collections.ObjectModel;
using System;
using CyveZo.App.Tracking.Gandalf.Extensions;
using static Gandalf.Classes.LoggingHelpers;


namespace Gandalf.ViewModels.FineTuning
{
    /// <summary>
    /// Pairs one slider with its title and numeric label, and reports releases to the GainViewModel
    /// that created it.
    /// </summary>
    public class GainSliderViewModel : MvxViewModel
    {
        readonly GainViewModel owner;

        public GainSliderViewModel(GainViewModel owner)
        {
            this.owner = owner;

            // SlideChanging fires during a drag and SlideChanged on release; only the latter snaps
            // the value and reaches the owner.
            this.Slider = new SliderViewModel
            {
                DefaultValues = new float[0],
                BackgroundColor = SharedThemeManager.DarkTheme.Brand,
                BackgroundEndColor = SharedThemeManager.DarkTheme.SliderTrack,
                HighlightedColor = SharedThemeManager.DarkTheme.SliderTrack,
                ThumbColor = SharedThemeManager.DarkTheme.Background3,
                DisabledColor = SharedThemeManager.DarkTheme.SliderTrack,
                SlideChanging = new MvxCommand<float>(this.SliderChanging),
                SlideChanged = new MvxCommand<float>(this.SliderChanged)
            };

            this.Title = new LabelViewModel { FontStyle = SharedThemeManager.DarkTheme.FontStyles.BodyLeft };
            // Shows 0 until the first drag, whatever the slider's starting position.
            this.VolumeText = new LabelViewModel { FontStyle = SharedThemeManager.DarkTheme.FontStyles.CardTitle2ActiveCenter, Text = new StringsIds(UITestIDs.GainInitial, "0") };
        }

        public LabelViewModel Title { get; private set; }

        public SliderViewModel Slider { get; private set; }

        public LabelViewModel VolumeText { get; private set; }

        bool volumeTextVisible;
        public bool VolumeTextVisible
        {
            get { return volumeTextVisible; }
            set
            {
                SetProperty(ref volumeTextVisible, value);
            }
        }

        private void SliderChanging(float value)
        {
            VolumeText.Text = new StringsIds(UITestIDs.GainChanging, ConvertGainToString(value));
        }

        private void SliderChanged(float value)
        {
            VolumeText.Text = new StringsIds(UITestIDs.GainChanged, ConvertGainToString(value));
            
            // Snaps to k/12 with k = floor(13 * value), so thirteen positions: 0.5 gives
            // floor(6.5) = 6, so 0.5; 0.95 gives 12, so 1.0. Values of 1 or more go straight to 1.
            if (value < 1)
            {
                Slider.ForceSetValue((float)(Math.Floor(13.0f * value) / 12));
            }
            else
            {
                Slider.ForceSetValue(1);
            }

            // Runs after the snap because the owner reads Slider.Value for tracking and for the
            // model.
            owner.SliderChanged();
        }

        /// <summary>
        /// Uses the same step k as the snap and shows 6 minus k: 0 gives 6, 0.5 gives 0, anything
        /// from 12/13 upward gives -6.
        /// </summary>
        public static string ConvertGainToString(float value)
        {
            if (value < 1)
            {
                var convertedValue = -((int)Math.Floor(13.0 * value) - 6);
                return convertedValue.ToString();
            }
            else
            {
                return Convert.ToString(-6);
            }
        }
    }


    public class GainViewModel : MvxViewModel
    {
        /// <summary>
        /// Ordered bass, middle, treble; UpdateGainInfo removes and reinserts the middle slider at
        /// index 1, so this order must hold.
        /// </summary>
        ObservableCollection<GainSliderViewModel> gainSliders = new ObservableCollection<GainSliderViewModel>();

        public FontStyle LevelFontStyle { get; set; } = SharedThemeManager.DarkTheme.FontStyles.CardTitle2ActiveCenter;

        private GainSliderViewModel bassSlider;
        private GainSliderViewModel middleSlider;
        private GainSliderViewModel trebleSlider;
        private bool satifyInProgressVisible;
		private bool enabled = true;

        internal FineTuningViewModel owner;
        private readonly ITracker _tracker;

        public ObservableCollection<GainSliderViewModel> BassMiddleTrebleSliders
        {
            get { return gainSliders; }
        }

        public GainViewModel(FineTuningViewModel owner, ITracker tracker)
        {
            this.owner = owner;
            // All three sliders exist from the start and keep their identity; only their presence
            // in BassMiddleTrebleSliders changes.
            this.BassSlider = new GainSliderViewModel(this);
            this.MiddleSlider = new GainSliderViewModel(this);
            this.TrebleSlider = new GainSliderViewModel(this);

            gainSliders.Add(this.BassSlider);
            gainSliders.Add(this.MiddleSlider);
            gainSliders.Add(this.TrebleSlider);
            
            this.SatisfyLabelModel = new LabelViewModel()
            {
                Text = new StringsIds("FineTuneInformationSatisfy"),
                FontStyle = SharedThemeManager.DarkTheme.FontStyles.CaptionCentered,
                NormalColor = SharedThemeManager.DarkTheme.ElementContrast
            };

        
            this.BassSlider.Title.Text = new StringsIds("FineTuneGainLabelBass");
            this.MiddleSlider.Title.Text = new StringsIds("FineTuneGainLabelMiddle");
            this.TrebleSlider.Title.Text = new StringsIds("FineTuneGainLabelTreble");

            _tracker = tracker;
        }

        public GainSliderViewModel BassSlider
        {
            get { return bassSlider; }
            set
            {
                if (value != bassSlider)
                {
                    bassSlider = value;
                    RaisePropertyChanged(() => BassSlider);
                }
            }
        }

        public GainSliderViewModel MiddleSlider
        {
            get { return middleSlider; }
            set
            {
                if (value != middleSlider)
                {
                    middleSlider = value;
                    RaisePropertyChanged(() => MiddleSlider);
                }
            }
        }

        public GainSliderViewModel TrebleSlider
        {
            get { return trebleSlider; }
            set
            {
                if (value != trebleSlider)
                {
                    trebleSlider = value;
                    RaisePropertyChanged(() => TrebleSlider);
                }
            }
        }

        public bool SatifyInProgressVisible
        {
            get { return satifyInProgressVisible; }
            set
            {
                SetProperty(ref satifyInProgressVisible, value);
            }
        }

        public LabelViewModel SatisfyLabelModel { get; private set; }

		public bool Enabled 
		{
			get { return enabled; }
			set
			{
                // Pushes the flag only on an actual change and only to sliders currently listed,
                // so a middle slider removed from the collection keeps its earlier enabled state.
                if (SetProperty(ref enabled, value))
                {
                    foreach (var container in BassMiddleTrebleSliders)
                    {
                        container.Slider.Enabled = value;
                    }
                }
			}
		}

		GainInfo modelGainInfo;
		public GainInfo ModelGainInfo 
		{
			get { 
				return modelGainInfo; 
			}
			set
			{
				// Slider positions follow the model only when SetProperty reports a change;
				// assigning an equal value does nothing.
				if (SetProperty (ref modelGainInfo, value)) {
                    UpdateGainInfo();
				}
			}
		}

        private void UpdateGainInfo()
        {
            // The middle slider is set even when not listed, so it already holds the right
            // position if a later GainInfo brings it back.
            this.BassSlider.Slider.Value = this.modelGainInfo.GetBassViewValue();
            this.MiddleSlider.Slider.Value = this.modelGainInfo.GetMiddleViewValue();
            this.TrebleSlider.Slider.Value = this.modelGainInfo.GetTrebleViewValue();

            // The Count checks make repeated calls harmless: the middle slider is inserted only
            // when missing and removed only when all three are present.
            if (this.modelGainInfo.MiddleSupported && this.gainSliders.Count == 2)
            {
                this.gainSliders.Insert(1, this.MiddleSlider);
            }
            if (!this.modelGainInfo.MiddleSupported && gainSliders.Count == 3)
            {
                this.gainSliders.RemoveAt(1);
            }
        }

        /// <summary>
        /// Called by a GainSliderViewModel after a release; modelGainInfo must already be assigned,
        /// since every read below dereferences it.
        /// </summary>
        internal void SliderChanged()
        {
            GainInfo info = this.modelGainInfo;

            // Logged before SetValuesFromUI, so info's stored Bass, Middle and Treble still give
            // the earlier levels while ToInt of each slider gives the new ones; every level is
            // divided by 4 for the event.
            _tracker
                .SoundEnhancerEvent()
                .GainChange(
                    info.Bass / 4, info.ToInt(BassSlider.Slider.Value) / 4,
                    info.Middle / 4, info.ToInt(MiddleSlider.Slider.Value) / 4,
                    info.Treble / 4, info.ToInt(TrebleSlider.Slider.Value) / 4,
                    (uint)owner.ProgramManager.GetCurrentSelectedProgramIndex(),
                    owner.ProgramManager.GetCurrentSelectedEnvironmentID(),
                    owner.ProgramManager.IsInFavorite,
                    sourceDimension: "SmartPhone");

            // The middle value is written from its slider even when that slider is not listed.
            info.SetValuesFromUI(BassSlider.Slider.Value, MiddleSlider.Slider.Value, TrebleSlider.Slider.Value);
            this.owner.SetGainInfo(info);
        }
    }
}
