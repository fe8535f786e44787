using CyveZo.XPlatform.CloudCommonData;
using CyveZo.App.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CyveZo.App.Model.Consent
{
    /// <summary>
    /// Runs the consent flow: asks the consent server for the user's consent, shows the flow
    /// through the handler registered for the state found, and submits the user's answer.
    /// </summary>
    public interface IConsentManager
    {
        bool IsConsentScheduled { get; }

        IConsentContext ConsentContextInstance { get; set; }

        event EventHandler WillExit;

        IConsentHandler GetConsentHandlerForstate(ConsentState state);

        void RegisterConsentHandlerForStates(IConsentHandler handler, IEnumerable<ConsentState> states);

        Task<ConsentInfo> GetLatestConsentAsync();

        Task<ConsentInfo> GetUserConsentAsync();

        Task<ConsentInfo> GetUserConsentStatusAsync();

        Task GiveConsentAsync(ConsentResponse result);

        void BeginScheduledConsentRequest();

        Task<ConsentResult> RequestConsentAsync(ConsentState state, bool requestInitiatedByUser = true);

        Task<ConsentResult> PersistUserConsent(ConsentResponse context);

        void AbortConsentFlow();

        void UpdateNotificationsCount(ConsentResult result);
    }
}
