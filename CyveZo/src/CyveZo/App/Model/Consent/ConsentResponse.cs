using CyveZo.App.Model;
using System.Collections.Generic;
using System.Linq;

namespace CyveZo.App.Model.Consent
{
    /// <summary>
    /// The user's answer to a consent document, taken from the consent flow's context: the
    /// document, the answer given for each checkbox and the resulting <see cref="ConsentResult"/>.
    /// </summary>
    public class ConsentResponse
    {
        public ConsentResponse()
        {
        }

        public ConsentResponse(IConsentContext context)
        {
            if (context == null)
            {
                return;
            }

            ConsentInfo = context.ConsentInfo;
            ConsentResult = context.ConsentResult;

            if (context.Iterator?.ConsentSteps != null)
            {
                foreach (var step in context.Iterator.ConsentSteps)
                {
                    StepStates[step.Key] = step.Value;
                }
            }
        }

        public ConsentInfo ConsentInfo { get; set; }

        public ConsentResult ConsentResult { get; set; }

        /// <summary>
        /// The answer given for each checkbox of the document.
        /// </summary>
        public Dictionary<ConsentCheckboxInfo, ConsentStepState> StepStates { get; } = new Dictionary<ConsentCheckboxInfo, ConsentStepState>();

        /// <summary>
        /// Ids of the checkboxes the user accepted.
        /// </summary>
        public IEnumerable<string> AcceptedIds => StepStates.Where(s => s.Value == ConsentStepState.Accepted).Select(s => s.Key.Id);

        /// <summary>
        /// True when every required checkbox is accepted.
        /// </summary>
        public bool IsMandatoryGivenByUser => StepStates.Where(s => s.Key.IsRequired).All(s => s.Value == ConsentStepState.Accepted);

        /// <summary>
        /// True when the user accepted every checkbox of the cloud services, and there is one.
        /// </summary>
        public bool IsServicesGivenByUser => IsGiven(ConsentCheckboxType.Services);

        /// <summary>
        /// True when the user accepted every analytics checkbox, and there is one.
        /// </summary>
        public bool IsAnalyticGivenByUser => IsGiven(ConsentCheckboxType.Analytics);

        private bool IsGiven(ConsentCheckboxType type)
        {
            var steps = StepStates.Where(s => s.Key.Type == type).ToList();
            return steps.Count > 0 && steps.All(s => s.Value == ConsentStepState.Accepted);
        }
    }
}
