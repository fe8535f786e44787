using CyveZo.App.Model;
using System.Collections.Generic;

namespace CyveZo.App.Model.Consent
{
    /// <summary>
    /// Walks the checkboxes of a consent document, keeping the user's answer for each.
    /// </summary>
    public interface IStateIterator
    {
        IDictionary<ConsentCheckboxInfo, ConsentStepState> ConsentSteps { get; }

        int TotalSteps { get; }

        ConsentCheckboxInfo PeakNextStep();

        bool MoveNext(ConsentStepState stepState);

        void SetStepState(ConsentStepState stepState);

        void ResetConsentState();
    }
}
