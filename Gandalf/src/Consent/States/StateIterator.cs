/*
 * Tracks the answer state of every consent checkbox in a dictionary keyed by the checkbox info,
 * and moves the context's current step along it. MoveNext records the answer for the current step,
 * then makes the first entry still NotYetSelected the new current step. Each answer is written
 * both into the dictionary and onto the checkbox itself.
 */
using CyveZo.App.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using CyveZo.App.Model.Consent;

namespace Gandalf.Consent.States
{
    public class StateIterator : IStateIterator
    {
        private readonly ConsentContext _consentContext;
        private readonly Dictionary<ConsentCheckboxInfo, ConsentStepState> _consentSteps;

        public StateIterator(ConsentContext consentContext)
        {
            _consentContext = consentContext;
            _consentSteps = CreateConsentStepsDictionary(_consentContext.ConsentInfo.Checkboxes);
        }
        /// <summary>
        /// Returns the first unanswered step whose Id differs from the current step's, or null when
        /// none is left; CurrentStep must already be set.
        /// </summary>
        public ConsentCheckboxInfo PeakNextStep()
        {
            return _consentSteps
                .FirstOrDefault(kpv => kpv.Value == ConsentStepState.NotYetSelected
                && kpv.Key.Id != _consentContext.CurrentStep.Id).Key;
        }

        public bool MoveNext(ConsentStepState stepState)
        {
            // Skipped on the first call, when no step is current yet, so nothing is recorded.
            if (_consentContext.CurrentStep != null)
            {
                SetStepState(stepState);
            }

            var next = _consentSteps
                .FirstOrDefault(kpv => kpv.Value == ConsentStepState.NotYetSelected).Key;

            // When all steps are answered, the current step stays on the last one and false is
            // returned.
            if (next != null)
            {
                _consentContext.SetCurrentStep(next);
            }

            return next != null;
        }

        public void SetStepState(ConsentStepState stepState)
        {
            _consentSteps[_consentContext.CurrentStep] = stepState;
            _consentContext.CurrentStep.StepState = stepState;
            _consentContext.CurrentStep.IsChecked = stepState == ConsentStepState.Accepted;
        }

        public void ResetConsentState()
        {
            foreach (var checkInfo in _consentSteps.Keys.ToList())
            {
                _consentSteps[checkInfo] = ConsentStepState.NotYetSelected;
            }
            MoveNext(ConsentStepState.NotYetSelected);
        }

        public int TotalSteps => _consentContext.ConsentInfo.Checkboxes.Count();

        public IDictionary<ConsentCheckboxInfo, ConsentStepState> ConsentSteps => _consentSteps;

        private Dictionary<ConsentCheckboxInfo, ConsentStepState>
            CreateConsentStepsDictionary(
            IEnumerable<ConsentCheckboxInfo> checkboxes)
        {
            var result = new Dictionary<ConsentCheckboxInfo, ConsentStepState>();
            int stepIndex = -1;
            foreach (var checkInfo in checkboxes)
            {
                // StepIndex follows list order from 0, so three checkboxes get 0, 1 and 2; Add
                // throws if the same checkbox appears twice.
                checkInfo.StepIndex = ++stepIndex;
                result.Add(checkInfo, ConsentStepState.NotYetSelected);
            }
            return result;
        }
    }
}
