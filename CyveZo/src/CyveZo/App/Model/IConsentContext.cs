using System;
using CyveZo.App.Model.Consent;

namespace CyveZo.App.Model
{
    /// <summary>
    /// The running consent flow: the document shown, the step the user is on and the result.
    /// </summary>
    public interface IConsentContext
    {
        ConsentInfo ConsentInfo { get; }

        ConsentCheckboxInfo CurrentStep { get; set; }

        ConsentCheckboxInfo PreviousStep { get; }

        IStateIterator Iterator { get; }

        IConsentState ConsentState { get; }

        ConsentResult ConsentResult { get; set; }

        event EventHandler<IConsentState> Change;

        event EventHandler WillExit;

        void SubmitStatusForCurrentStep(ConsentStepState state);

        void SetCurrentStep(ConsentCheckboxInfo newStep);

        void Exit();
    }
}
