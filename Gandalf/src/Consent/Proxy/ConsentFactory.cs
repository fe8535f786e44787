/*
 * Holds one ConsentData created in the static constructor and returns the consent info it
 * retrieves and initializes on each call.
 */
namespace Gandalf.Consent.Proxy
{
    using CyveZo.App.Model;
    using CyveZo.App.Model.Consent;

    internal static class ConsentFactory
    {
        private static readonly ConsentData _consentData;

        static ConsentFactory()
        {
            _consentData = new ConsentData();
        }

        internal static ConsentInfo GetConsentInfo()
        {
            return _consentData.RetrieveAndInitializeConsentInfo();
        }
    }
}
