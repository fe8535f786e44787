/*
 * Header that tracks wizard progress: it holds the step list and the current step index, which
 * OnCurrentStepChanged updates from step-change events. The constructor copies any given steps
 * into a new observable collection, leaves the current step unset and applies the light colour
 * style.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

using CyveZo.App.Common;
using CyveZo.App.Common.Logging;
using static CyveZo.App.Common.Logging.LogProvider;

using Gandalf.NavigationFlow;

namespace Gandalf.ViewModels.Common
{
    public class WizardStatusViewModel : HeaderViewModel
    {
        private int? _currentStep;
        private bool _showProgressBar;

        /// <summary>
        /// Fixed at construction; exposed read-only.
        /// </summary>
        private readonly PelnoDor _progressBarColor = SharedThemeManager.LightTheme.Brand;

        public ObservableCollection<WizardStepViewModel> Steps { get; set; } = new ObservableCollection<WizardStepViewModel>();

        public WizardStatusViewModel(List<WizardStepViewModel> steps, bool showProgressBar = true)
        {
            ShowProgressBar = showProgressBar;
            // Null keeps the empty collection created by the initializer, so Steps is not null
            // after construction.
            if (steps != null)
                Steps = new ObservableCollection<WizardStepViewModel>(steps);

            _currentStep = null;
            ColorStyle = ColorStyles.Light;
            ShowView = true;
        }

        public void OnCurrentStepChanged(object sender, CurrentStepEventArgs e)
        {
            // Null event args are ignored, leaving the current step unchanged.
            if (e == null)
            {
                return;
            }
            
            CurrentStep = e.CurrentStep;
        }

        public PelnoDor ProgressBarColor
        {
            get { return _progressBarColor; }
        }

        /// <summary>
        /// Null means no step reported yet.
        /// </summary>
        public int? CurrentStep
        {
            get 
            { 
                return _currentStep;
            }
            set 
            { 
                SetProperty(ref _currentStep, value);
            }
        }

        public bool ShowProgressBar
        {
            get
            {
                return _showProgressBar;
            }
            set
            {
                SetProperty(ref _showProgressBar, value);
            }
        }
    }
}
