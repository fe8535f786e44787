/*
 * Models a stepped feature setting as an ordered list of steps bound to a slider.
 * SEFeatureValueViewModel is one step, holding a display key, one or more raw value names, and
 * default and enabled flags. Any change to SEFeatureViewModel.Values spreads the steps evenly from
 * 0 to 1 as slider positions. The DefaultValue and SelectedValue strings are then matched against
 * each step's raw names to place the slider's default marker and thumb. Selecting a step by index
 * sends its first raw name to the FineTuningViewModel and raises a tracking event for three known
 * feature names.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Gandalf.Classes;
using Gandalf.Home;
using Gandalf.Managers;
using Gandalf.ViewModels.Common;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using CyveZo.App.Model;
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.Gandalf.Extensions;
using static Gandalf.Classes.LoggingHelpers;


namespace Gandalf.ViewModels.FineTuning
{
    /// <summary>
    /// A step may list several raw names that all select it; ValueSelected sends only the first.
    /// </summary>
    public class SEFeatureValueViewModel : MvxViewModel
    {
        public bool Enabled
        {
            get { return enabled; }
            internal set { SetProperty(ref enabled, value); }
        }

        StringsIds displayValue;
        public StringsIds DisplayValue
        {
            get { return displayValue; }
            set
            {
                SetProperty(ref displayValue, value);
            }
        }

        string[] featureValues;
        public string[] FeatureValues
        {
            get { return featureValues; }
            set
            {
                SetProperty(ref featureValues, value);
            }
        }

        /// <summary>
        /// Set by SEFeatureViewModel.UpdateDefaultValue, which marks at most one step.
        /// </summary>
        bool defaultValue;
        public bool DefaultValue
        {
            get { return defaultValue; }
            set
            {
                SetProperty(ref defaultValue, value);
            }
        }

        private bool enabled = true;
    }

    public class SEFeatureViewModel : MvxViewModel
    {
        bool visible = true;
        private bool enabled = true;
        string defaultValue;
        string selectedValue;
        string featureName;
		private MvxCommand<int> select;

        FineTuningViewModel owner;
        private readonly ITracker _tracker;

        /// <summary>
        /// Watched through CollectionChanged; the Values setter moves that subscription when the
        /// collection is replaced.
        /// </summary>
        ObservableCollection<SEFeatureValueViewModel> values = new ObservableCollection<SEFeatureValueViewModel>();
        private ObservableCollection<SEFeatureValueViewModel> notused = new ObservableCollection<SEFeatureValueViewModel>();

        public LabelViewModel Title
        {
            get;
            private set;
        }

		public string DefaultValue
        {
			get { return defaultValue; }
			set
			{
				if (SetProperty (ref defaultValue, value))
				{
					UpdateDefaultValue();	
				}
			}
        }

        public string SelectedValue
        {
			get { return selectedValue; }
			set
			{
				if (SetProperty (ref selectedValue, value))
				{
					UpdateCurrentValue();
				}
			}
        }

		/// <summary>
		/// Takes the first step whose raw names contain defaultValue, flags only that step and uses
		/// its index to pick the slider default. With four steps the positions are 0, 1/3, 2/3 and
		/// 1, so a default in the third step puts the marker at 2/3. With no match, the flags and
		/// slider default stay as they were; the current value is re-applied either way.
		/// </summary>
		private void UpdateDefaultValue()
		{
			var newDefaultValue = values.FirstOrDefault(e => e.FeatureValues.Contains(defaultValue));
			if (newDefaultValue != null)
			{
				foreach(var e in values)
				{
					e.DefaultValue = e == newDefaultValue;
				}
				var i = values.IndexOf(newDefaultValue);

				if (Slider.DefaultValues != null && i < Slider.DefaultValues.Length && i >= -1)
				{
					Slider.DefaultValue = Slider.DefaultValues[i];
				}
				else
				{
					// -1 is the same no-default marker ApplyStatesToSlider uses.
					Slider.DefaultValue = -1;
				}
			}
			UpdateCurrentValue();
		}
		
		/// <summary>
		/// Moves the thumb to the position of the first step containing selectedValue; an unmatched
		/// value leaves the thumb where it is.
		/// </summary>
		private void UpdateCurrentValue()
		{
			var newCurrentValue = values.FirstOrDefault(e => e.FeatureValues.Contains(selectedValue));
			if (newCurrentValue != null)
			{
				var i = values.IndexOf(newCurrentValue);
                if (i >= 0 && Slider.DefaultValues != null && i < Slider.DefaultValues.Length)
                {
                    Slider.Value = Slider.DefaultValues[i];
                }
			}
		}

        /// <summary>
        /// Rebuilds slider positions after any change to Values. Step i of n gets i/(n-1), so three
        /// steps give 0, 0.5 and 1. The slot index is read before the postfix increment, so each
        /// slot uses its own index as numerator. With one step the loop is skipped and its position
        /// stays 0; with none the array is empty. The marker comes first from the existing
        /// DefaultValue flags, then UpdateDefaultValue recomputes it from the defaultValue string.
        /// </summary>
        private void ApplyStatesToSlider(object sender, NotifyCollectionChangedEventArgs e)
        {
            var i = 0.0f;
            var d = -1;
			var dv = new float[Values.Count];
			if (Values.Count > 1) {
	            foreach (var v in Values)
		        {
			        if (v.DefaultValue)
				    {
					    d = (int)i;
					}
				    dv[(int)i] = i++ / (dv.Length - 1);
				}
            }
            Slider.DefaultValues = dv;

			if (d != -1) {
				Slider.DefaultValue = dv [d];
			} else {
				Slider.DefaultValue = -1;
			}
                
			UpdateDefaultValue ();
        }

		public bool Visible
		{
			get { return visible; }
            set
            {
                SetProperty(ref visible, value);
            }
		}

		public bool Enabled
		{
            get {
                return enabled;
            }
			set
			{
                // Forwards to the slider only on a real change.
                if (SetProperty(ref enabled, value))
                {
                    Slider.Enabled = value;
                }
			}
		}

        public string FeatureName
        {
            get
            {
                return featureName;
            }
            set
            {
                SetProperty(ref featureName, value);
            }
        }

        public ObservableCollection<SEFeatureValueViewModel> Values 
		{
            get { return values; }
            set
            {
                // Moves the CollectionChanged handler to the new collection and recomputes slider
                // positions at once, since swapping the collection raises no collection event.
                if (values != value)
                {
                    if (values != null)
                    {
                        values.CollectionChanged -= ApplyStatesToSlider;
                    }

                    values = value;

                    if (values != null)
                    {
                        values.CollectionChanged += ApplyStatesToSlider;
                        ApplyStatesToSlider(values, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                    }
                }
                // The field already holds value here, so SetProperty sees no change and raises
                // nothing; callers raise PropertyChanged for Values themselves.
                SetProperty(ref values, value);
            }
        }

        public SliderViewModel Slider { get; private set; }
        public IMvxCommand Select
        {
            get { return select; }
        }

        /// <summary>
        /// index must lie within Values. The raw name goes straight into the field, bypassing
        /// SelectedValue's setter, and the thumb is placed here instead. Only the three names below
        /// raise a tracking event; any other feature returns without one.
        /// </summary>
        private void ValueSelected(int index)
        {
            selectedValue = Values[index].FeatureValues[0];
            owner.SetSEFeature(this.featureName, selectedValue);

            if (Slider.DefaultValues != null && index < Slider.DefaultValues.Length && index >= 0)
            {
                Slider.Value = Slider.DefaultValues[index];
            }

            // Tracking
            if (this.featureName == "Pnr.Mode")
            {
                _tracker
                    .SoundEnhancerEvent()
                    .NoiseChanged(
                        selectedValue,
                        owner.ProgramManager.GetCurrentSelectedEnvironmentID(),
                        (uint)owner.ProgramManager.GetCurrentSelectedProgramIndex(),
                        owner.ProgramManager.IsInFavorite,
                        sourceDimension: "SmartPhone");

                return;
            }

            if (this.featureName == "Speech.Focus")
            {
                _tracker
                    .SoundEnhancerEvent()
                    .SpeechFocusChanged(
                        selectedValue,
                        owner.ProgramManager.GetCurrentSelectedEnvironmentID(),
                        (uint)owner.ProgramManager.GetCurrentSelectedProgramIndex(),
                        owner.ProgramManager.IsInFavorite,
                        sourceDimension: "SmartPhone");

                return;
            }

            if (this.featureName == "WindNoiseReduction")
            {
                _tracker
                    .SoundEnhancerEvent()
                    .WindReductionChanged(
                        selectedValue,
                        owner.ProgramManager.GetCurrentSelectedEnvironmentID(),
                        (uint)owner.ProgramManager.GetCurrentSelectedProgramIndex(),
                        owner.ProgramManager.IsInFavorite,
                        sourceDimension: "SmartPhone");

                return;
            }
        }

        public SEFeatureViewModel(FineTuningViewModel owner)
        {
            this.owner = owner;
            this.select = new MvxCommand<int>(this.ValueSelected);
            this.Title = new LabelViewModel { FontStyle = SharedThemeManager.DarkTheme.FontStyles.BodyRight };
            Slider = new SliderViewModel
            {
                BackgroundColor = SharedThemeManager.Theme.SliderTrack,
                HighlightedColor = SharedThemeManager.Theme.Background3,
                DisabledColor = SharedThemeManager.Theme.SliderTrack,
                ThumbColor = SharedThemeManager.Theme.Background3
            };

            // Subscribed here so the Values setter can detach this same handler when the
            // collection is replaced.
            this.values.CollectionChanged += ApplyStatesToSlider;

            // The tracker comes from the IoC container, not from the caller.
            _tracker = MvvmCross.Mvx.IoCProvider.Resolve<ITracker>();
        }
    }
}
