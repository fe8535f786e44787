/*
 * Holds the bindable state of one advanced-feature slider row: its visibility, step count, default
 * value, title and the inner slider model. The Hidden, Steps, DefaultValue and Title setters store
 * the value and raise a change notification only when it differs. AdvFeatureSlider raises on every
 * assignment. The constructor creates an empty SliderViewModel, so a view can bind to it before
 * any caller replaces it.
 */
using Gandalf.Classes;
using Gandalf.Home;
using MvvmCross.ViewModels;

namespace Gandalf.ViewModels.FineTuning
{
    public class AdvancedFeatureSliderViewModel : MvxViewModel
    {
	    private bool hidden;
        public bool Hidden
        {
            get { return hidden; }
            set
            {
                if (hidden != value)
                {
                    hidden = value;
                    RaisePropertyChanged(() => Hidden);
                }
            }
        }

        private int steps;
        public int Steps
        {
            get { return steps; }
            set
            {
                if (steps != value)
                {
                    steps = value;
                    RaisePropertyChanged(() => Steps);
                }
            }

        }

        private float defaultValue;
        public float DefaultValue
        {
            get { return defaultValue; }
            set
            {
                // Two distinct finite floats always differ by at least float.Epsilon, so this
                // works as an exact inequality test. A NaN difference fails the comparison, so NaN
                // is never stored.
                if (System.Math.Abs((defaultValue - value)) >= float.Epsilon)
                {
                    defaultValue = value;
                    RaisePropertyChanged(() => DefaultValue);
                }
            }
        }

        private StringsIds title;
        public StringsIds Title
        {
            get { return title; }
            set
            {
                if(!value.Equals(title))
                {
                    title = value;
                    RaisePropertyChanged(() => Title);
                }
            }
        }

        /// <summary>
        /// This is a plain auto-property, so changing it later raises no notification. The default
        /// comes from the dark theme.
        /// </summary>
        public FontStyle TitleFontStyle { get; set; } = SharedThemeManager.DarkTheme.FontStyles.BodyLeft;

        private SliderViewModel advFeatureSlider;

        public SliderViewModel AdvFeatureSlider
        {
            get { return advFeatureSlider; }
            // There is no equality check here: assigning the same instance again still raises a
            // notification.
            set
            {
                advFeatureSlider = value;
                RaisePropertyChanged(() => AdvFeatureSlider);
            }
        }
        public AdvancedFeatureSliderViewModel()
        {
            AdvFeatureSlider = new SliderViewModel();
        }
    }

}
