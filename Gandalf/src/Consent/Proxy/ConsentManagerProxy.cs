/*
 * Implements IConsentManager with fixed answers. Both consent getters return the info built by
 * ConsentFactory.GetConsentInfo in a completed task. Requesting or scheduling consent with a state
 * reports ConsentResult.Failed, and handler registration does nothing. Every other member throws
 * NotImplementedException, so code using this object must stay with those few calls.
 */
using Gandalf.Consent;
using CyveZo.App.Model;
using CyveZo.App.Model.Consent;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Gandalf.Consent.Proxy
{
    /// <summary>
    /// A proxy class that implements the IConsentManager interface.
    /// Used as an utility class for tests.
    /// </summary>
    public class ConsentManagerProxy : CyveZo.App.Model.Consent.IConsentManager
    {
        public ConsentManagerProxy()
        {

        }

        public IConsentContext ConsentContextInstance 
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public bool IsConsentScheduled => throw new NotImplementedException();

        public event EventHandler WillExit;

        public void AbortConsentFlow()
        {
            throw new NotImplementedException();
        }

        public void BeginScheduledConsentRequest()
        {
            throw new NotImplementedException();
        }

        public IConsentHandler GetConsentHandlerForstate(ConsentState state)
        {
            throw new NotImplementedException();
        }

        public Task<ConsentInfo> GetLatestConsentAsync()
        {
            // Returns an already completed task; GetUserConsentAsync below answers the same way,
            // each calling ConsentFactory.GetConsentInfo anew.
            return Task.FromResult(ConsentFactory.GetConsentInfo());
        }

        public Task<ConsentInfo> GetUserConsentAsync()
        {
            return Task.FromResult(ConsentFactory.GetConsentInfo());
        }

        public Task<ConsentInfo> GetUserConsentStatusAsync()
        {
            throw new NotImplementedException();
        }

        public Task GiveConsentAsync(ConsentResponse result)
        {
            throw new NotImplementedException();
        }

        public Task GiveConsentAsync(string consentId, CyveZo.App.Model.Consent.ConsentResult result)
        {
            throw new NotImplementedException();
        }

        public Task<ConsentResult> PersistUserConsent(ConsentResponse context)
        {
            throw new NotImplementedException();
        }

        public Task<ConsentResult> PersistUserConsent(ConsentInfo consentInfo)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Accepts and discards the handler, so nothing is kept for a later lookup;
        /// GetConsentHandlerForstate throws regardless.
        /// </summary>
        public void RegisterConsentHandlerForStates(IConsentHandler handler, IEnumerable<ConsentState> states)
        {
        }

        public Task<ConsentResult> RequestConsentAsync(ConsentState state)
        {
            // Completes immediately with Failed for any state; only this overload answers, while
            // the one taking requestInitiatedByUser throws.
            return Task.FromResult(ConsentResult.Failed);
        }

        public Task<ConsentResult> RequestConsentAsync(ConsentState state, bool requestInitiatedByUser)
        {
            throw new NotImplementedException();
        }

        public Task<ConsentResult> ScheduleConsentAsync(ConsentState state)
        {
            // Scheduling also completes at once with Failed. IsConsentScheduled and
            // BeginScheduledConsentRequest throw, so nothing is ever queued.
            return Task.FromResult(ConsentResult.Failed);
        }

        public void UpdateNotificationsCount(CyveZo.App.Model.Consent.ConsentResult result)
        {
            throw new NotImplementedException();
        }
    }
}
