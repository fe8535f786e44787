using System.Threading.Tasks;

namespace CyveZo.App.Model.Consent
{
    /// <summary>
    /// Handles the consent flow for the consent states it is registered for.
    /// </summary>
    public interface IConsentHandler
    {
        Task<ConsentResult> HandleConsentNeededAsync(IConsentManager mgr, ConsentState state);

        Task<ConsentResult> UserConsentRegistered(IConsentManager mgr, ConsentResponse response);

        void AbortConsentFlow(IConsentManager mgr);
    }
}
