/*
 * Results of a consent flow. The aliases at the end share the numbers of the members they name, so
 * a value compares equal under both names. Enum.ToString may print either name for such a value.
 */
namespace CyveZo.App.Model.Consent
{
    public enum ConsentResult
    {
        None,
        Unknown,
        Accepted,
        Deferred,
        NotApplicable,
        Renewed,
        Updated,
        Withdrawn,
        Failed,
        Missing_Result_WasProvidedByUser,
        Missing_Rejected,
        Missing_Updated,
        AlreadyUpdated,
        MigratedWithoutConsent,
        AgreementRequestIsInProgress,
        AgreementFlowFailedAgreementPostToCloudException,
        AgreementFlowFailedAgreementPostToCloudWebException,
        CloudNoAgreementOtherError,
        CloudNoAgreementTimeOut,
        NetworkError,
        UnknownGeneralError,

        // The names the consent handlers give the results above.
        PrivacyFlowEverythingUserAgreesTo = Missing_Result_WasProvidedByUser,
        /// <summary>
        /// Because this alias equals Missing_Rejected, a switch cannot list both names as separate
        /// cases.
        /// </summary>
        PrivacyFlowOnlyMandatoryAccepted = Missing_Rejected,
        PrivacyConsentDialogFlowUserAgreesWithExistingServices = Renewed,
        PrivacyExistingConsentFlowUserAgreesWithNewlyAddedServices = Updated,
        PrivacyExistingConsentFlowUserDeclinesNewlyAddedServices = Withdrawn,
        PrivacyFlowCanceledByUser = Deferred,
    }
}
