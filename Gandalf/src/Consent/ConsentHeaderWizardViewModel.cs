namespace Gandalf.Consent
{
    using System.Collections.Generic;
    using System.Linq;

    using CyveZo.App.Model;
    using CyveZo.App.Model.Consent;

    using Gandalf.ViewModels.Common;

    /// <summary>
    /// Model for the header displaying the progress in the consent agreement flow.
    /// </summary>
    public class ConsentHeaderWizardViewModel : WizardStatusViewModel
    {
        /// <summary>
        /// The steps are passed to the base class. Their indexes are the StepIndex values used
        /// below.
        /// </summary>
        public ConsentHeaderWizardViewModel(List<WizardStepViewModel> steps, bool showProgressBar = true) : base(steps, showProgressBar)
        {
        }

        /// <summary>
        /// Updates the steps for the agreement.
        /// </summary>
        public void SetState(ConsentCheckboxInfo checkbox)
        {
            // A null checkbox leaves all steps and the current step unchanged.
            if (checkbox == null)
            {
                return;
            }

            // ElementAt throws when the index is out of range. Steps that are not consent steps
            // are skipped and CurrentStep is left unchanged.
            if (Steps.ElementAt(checkbox.StepIndex) is ConsentWizardStepViewModel step)
            {
                step.UpdateStepState(checkbox.StepState);
                CurrentStep = checkbox.StepIndex;
            }
        }

        /// <summary>
        /// Same as SetState, but the index and state are given directly.
        /// </summary>
        public void SetCurrentState(ConsentStepState state, int step)
        {
            if (Steps.ElementAt(step) is ConsentWizardStepViewModel stepViewModel)
            {
                stepViewModel.UpdateStepState(state);
                CurrentStep = step;
            }
        }
    }
}
