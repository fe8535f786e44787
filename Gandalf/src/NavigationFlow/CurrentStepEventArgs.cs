/*
 * Carries the step number, or null when no step is current, reported through CurrentStepChanged.
 */
using System;

namespace Gandalf.NavigationFlow
{
    public class CurrentStepEventArgs : EventArgs
    {
        public CurrentStepEventArgs(int? currentStep)
        {
            CurrentStep = currentStep;
        }

        public int? CurrentStep
        {
            get; internal set;
        }
    }
}
