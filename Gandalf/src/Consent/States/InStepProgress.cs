/*
 * State that is active while the user answers the steps one at a time. Accept records the step and
 * moves on, then switches to Completed once no unanswered step remains. Decline marks the current
 * step and every remaining step as declined, then completes. Its constructor places the iterator
 * on the first step.
 */
namespace Gandalf.Consent.States
{
    using CyveZo.XPlatform.Common;
    using CyveZo.App.Messages;
    using CyveZo.App.Model;
    using CyveZo.App.Model.Consent;
    using CyveZo.App.Persistence;

    public class InStepProgress : ConsentState
    {
        public InStepProgress(ConsentContext consentContext) : base(consentContext)
        {
            _consentContext.Iterator.MoveNext(ConsentStepState.NotYetSelected);
        }

        public override void Exit()
        {
            _consentContext.ChangeState(_consentContext.Completed);
        }

        public override void StepState(ConsentStepState state)
        {
            if (state == ConsentStepState.Accepted)
            {
                // Re-entering InStepProgress raises Change, so the page shows the step the
                // iterator has just moved to.
                _consentContext.Iterator.MoveNext(state);
                _consentContext.ChangeState(_consentContext.InStepProgress);

                if (IsLastStep())
                {
                    _consentContext.ChangeState(_consentContext.Completed);
                }
            }
            else if (state == ConsentStepState.Declined)
            {
                DeclineStep();
            }
        }
        private void DeclineStep()
        {
            ConsentCheckboxInfo nextStep = null;
            // Each pass peeks the next unanswered step, then declines the current step and
            // advances. With steps A, B and C and A current, three passes decline A, B and C, and
            // the loop stops when the peek finds nothing.
            do
            {
                nextStep = _consentContext.Iterator.PeakNextStep();
                _consentContext.Iterator.MoveNext(ConsentStepState.Declined);
                _consentContext.ChangeState(_consentContext.InStepProgress);
            } while (nextStep != null);

            if (IsLastStep())
            {
                _consentContext.ChangeState(_consentContext.Completed);
                // Submitting through the context now reaches Completed.StepState, which starts the
                // save.
                _consentContext.SubmitStatusForCurrentStep(ConsentStepState.Declined);
            }
        }

        private bool IsLastStep()
        {
            return _consentContext.Iterator.PeakNextStep() == null;
        }
    }
}
