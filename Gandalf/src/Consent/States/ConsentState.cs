/*
 * Base class for the consent states. Each state keeps the shared context and the consent manager,
 * which the constructor resolves and blocks on; Enter, StepState and Exit do nothing by default.
 */
using CyveZo.App.Model;
using CyveZo.App.Common;
using CyveZo.App.Model.Consent;

namespace Gandalf.Consent.States
{
    public abstract class ConsentState : IConsentState
    {
        protected ConsentContext _consentContext;
        protected readonly IConsentManager _consentManager;

        public ConsentState(ConsentContext consentContext)
        {
            _consentContext = consentContext;
            var task = Singleton.Get<IConsentManager>();
            task.Wait();
            _consentManager = task.Result;
        }
        public virtual void Enter()
        {
        }

        public virtual void StepState(ConsentStepState state)
        {
        }

        public virtual void Exit()
        {
        }

        /// <summary>
        /// Builds the response from the context's current step answers so that it can be persisted.
        /// </summary>
        protected ConsentResponse CreateConsentResponse()
        {
            return new ConsentResponse(_consentContext);
        }
    }
}
