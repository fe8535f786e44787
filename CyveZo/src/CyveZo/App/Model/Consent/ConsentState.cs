/*
 * States of a consent agreement. Each alias at the end has the same value as its target, so
 * Consented, MycyvezoAssist and RfuPinValidationGranted all equal HasActiveAgreement and cannot be
 * told apart at run time.
 */
namespace CyveZo.App.Model.Consent
{
    public enum ConsentState
    {
        Unknown,
        AgreementIsNotApplicable,
        CloudIsNotAvailable,
        DoesNotExistInCloud,
        WillNeverExpire,
        Expired,
        HasActiveAgreement,
        HasBeenWithdrawn,
        LatestConsentNotAccepted,
        Stale,
        MustAcceptNewUpdate,
        NotGiven,
        Connectivity,
        CloudStatusAccepted,
        CloudStatusRefused,
        CloudStatusDefault,

        // The other names the requesters and handlers of a consent flow give the states above.
        Updated = LatestConsentNotAccepted,
        /// <summary>
        /// This alias and Updated both equal LatestConsentNotAccepted, so they cannot be separate
        /// switch cases.
        /// </summary>
        ConsentRequired = LatestConsentNotAccepted,
        ProvisionNeeded = DoesNotExistInCloud,
        CloudNotAvailablePhase2ConsentRequired = WillNeverExpire,
        RfuPinValidationGranted = HasActiveAgreement,
        MycyvezoAssist = HasActiveAgreement,
        Consented = HasActiveAgreement,
        BackendMigration = HasBeenWithdrawn,
    }
}
