/*
 * Tracks the position in a backwards-navigable flow of view models. After
 * StartListeningToViewModelChanges, dispatcher show events number each newly shown view model
 * marked with NavigationFlowAttribute, and close events remove it; each change updates CurrentStep
 * and raises CurrentStepChanged. Closing the view model passed as closeViewModel ends the flow by
 * unsubscribing and clearing all steps.
 */
using MvvmCross;
using MvvmCross.Base;

namespace Gandalf.NavigationFlow
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class AutoNavigationFlowManager : INavigationFlowManager
    {
        /// <summary>
        /// Null when the MvvmCross main thread dispatcher does not implement IGNViewDispatcher;
        /// then starting subscribes to nothing and no steps are recorded.
        /// </summary>
        protected readonly IGNViewDispatcher GNDispatcher;
        /// <summary>
        /// Maps each view model type in the flow to its step number, which is taken from the entry
        /// count when that type is first shown.
        /// </summary>
        protected readonly Dictionary<Type, int> steps = new Dictionary<Type, int>();
        private Type _closeViewModel;
        private bool _showFirstStepAsCompleted;

        public AutoNavigationFlowManager()
        {
            GNDispatcher = MvxSingleton<IMvxMainThreadDispatcher>.Instance as IGNViewDispatcher;
        }

        public void StartListeningToViewModelChanges(Type closeViewModel, bool showFirstStepAsCompleted = false)
        {
            _showFirstStepAsCompleted = showFirstStepAsCompleted;
            // With showFirstStepAsCompleted the flow starts at step 0 and shown view models count
            // from 1.
            CurrentStep = null;

            if (_showFirstStepAsCompleted)
            {
                CurrentStep = 0;
            }

            steps.Clear();

            _closeViewModel = closeViewModel;
            if (GNDispatcher != null)
            {
                // Removing before adding keeps a single handler when the flow is restarted.
                GNDispatcher.ShowViewModelCalled -= OnShowViewModelChanged;
                GNDispatcher.ShowViewModelCalled += OnShowViewModelChanged;

                GNDispatcher.CloseCalled -= OnViewModelClosed;
                GNDispatcher.CloseCalled += OnViewModelClosed;
            }
        }

        /// <summary>
        ///     For view models that are part of the navigation flow, raise CurrentStepChanged:
        ///     1. This viewModel is already added to the step pool: set CurrentStep to its step.
        ///     2. This viewModel is not already added to the step pool: add it and update the CurrentStep property.
        /// </summary>
        /// <param name="sender">GNDispatcher</param>
        /// <param name="e">Event args</param>
        private void OnShowViewModelChanged(object sender, ViewModelEventArgs e)
        {
            Type viewModelType = e.ViewModelType;

            // Types without the attribute, or marked as not part of navigation, leave the steps
            // unchanged.
            if (!RegisterStep(viewModelType))
            {
                return;
            }

            // A view model shown again keeps its original number and becomes current.
            if (steps.ContainsKey(viewModelType))
            {
                CurrentStep = steps[viewModelType];
                CurrentStepChanged?.Invoke(this, new CurrentStepEventArgs(CurrentStep));
            }
            else
            {
                //Add one if we want to first step as completed
                //else add zero :)
                int currentSize = _showFirstStepAsCompleted ? steps.Count + 1 : steps.Count;
                // Example: without the completed first step, view models A then B get steps 0 and
                // 1; with it they get 1 and 2.
                steps.Add(viewModelType, currentSize);
                CurrentStep = steps[viewModelType];

                CurrentStepChanged?.Invoke(this, new CurrentStepEventArgs(CurrentStep));
            }
        }

        /// <summary>
        ///     Go one step back in the flow.
        /// </summary>
        /// <param name="mvxViewModeltype">The view model doing this.</param>
        public void GoStepBack(Type mvxViewModeltype)
        {
            // Ending the flow neither raises CurrentStepChanged nor resets CurrentStep.
            if (mvxViewModeltype == _closeViewModel)
            {
                GNDispatcher.ShowViewModelCalled -= OnShowViewModelChanged;
                GNDispatcher.CloseCalled -= OnViewModelClosed;
                steps.Clear();
                return;
            }

            // Closing a view model that was never recorded, such as one outside the flow, changes
            // nothing.
            if (!steps.ContainsKey(mvxViewModeltype))
            {
                return;
            }

            steps.Remove(mvxViewModeltype);
            // The new current step is the value of the last entry the dictionary enumerates, or
            // null once the flow is empty.
            if (steps.Values.Count > 0)
            {
                CurrentStep = steps.Values.Last();
            }
            else
            {
                CurrentStep = null;
            }

            CurrentStepChanged?.Invoke(this, new CurrentStepEventArgs(CurrentStep));
        }

        private void OnViewModelClosed(object sender, ViewModelEventArgs e)
        {
            GoStepBack(e.ViewModelType);
        }

        private bool RegisterStep(Type viewModelType)
        {
            // Attributes inherited from base classes count as well.
            var attribute = viewModelType.GetCustomAttributes(typeof(NavigationFlowAttribute), true).FirstOrDefault() as NavigationFlowAttribute;
            return attribute != null && attribute.IsPartOfNavigation;
        }

        public int? CurrentStep
        {
            get;
            set;
        }

        public int NumberOfSteps
        {
            get;
            set;
        }

        public event EventHandler<CurrentStepEventArgs> CurrentStepChanged;
    }
}
