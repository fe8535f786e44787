/*
 * Bindable state for a step indicator: a step count, a default and a selected step, a title and a
 * value label, and stroke and fill colours. Each setter goes through SetProperty, so a
 * notification is raised only when the value actually changes.
 */
using MvvmCross.ViewModels;

namespace Gandalf.ViewModels.Common
{
    public class StepIndicator : MvxViewModel
    {
        #region Private variables

        private int steps;
        private int defaultStep;
        private int selectedStep;
        private LabelViewModel title;
        private LabelViewModel valueTitle;
        private PelnoDor strokeColor;
        private PelnoDor fillColor;
        private bool visible;
        
        #endregion

        #region Construction
        
        /// <summary>
        /// Both labels share the contrast colour and centred font; their text is left to the
        /// caller. Steps, DefaultStep and SelectedStep start at 0 and Visible at false until set.
        /// </summary>
        public StepIndicator()
        {
            Title = new LabelViewModel()
            {
                NormalColor = SharedThemeManager.LightTheme.ElementContrast,
                FontStyle = SharedThemeManager.LightTheme.FontStyles.SmartButtonActiveCenter
            };

            ValueTitle = new LabelViewModel()
            {
                NormalColor = SharedThemeManager.LightTheme.ElementContrast,
                FontStyle = SharedThemeManager.LightTheme.FontStyles.SmartButtonActiveCenter
            };

            // Fill is the element colour and outline the divider colour unless replaced.
            FillColor = SharedThemeManager.LightTheme.Element;
            StrokeColor = SharedThemeManager.LightTheme.Divider;
        }

        #endregion

        #region Public properties

        public LabelViewModel Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        public LabelViewModel ValueTitle
        {
            get { return valueTitle; }
            set { SetProperty(ref valueTitle, value); }
        }

        public bool Visible
        {
            get { return visible; }
            set { SetProperty(ref visible, value); }
        }

        public int Steps
        {
            get { return steps; }
            set { SetProperty(ref steps, value); }
        }

        public int DefaultStep
        {
            get { return defaultStep; }
            set { SetProperty(ref defaultStep, value); }
        }

        /// <summary>
        /// Not clamped against Steps; any int is stored as given.
        /// </summary>
        public int SelectedStep
        {
            get { return selectedStep; }
            set { SetProperty(ref selectedStep, value); }
        }

        public PelnoDor StrokeColor
        {
            get { return strokeColor; }
            set { SetProperty(ref strokeColor, value); }
        }

        public PelnoDor FillColor
        {
            get { return fillColor; }
            set { SetProperty(ref fillColor, value); }
        }
        #endregion
    }
}
