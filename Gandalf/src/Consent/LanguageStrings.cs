/*
 * Each constant holds the name of a property of the Strings resource class, taken with nameof, so
 * ConsentDefaultTitle equals the text "ConsentDefaultTitle". Because nameof is resolved at compile
 * time, the values are true constants. Removing or renaming an entry in Strings stops the build
 * instead of failing a lookup at run time.
 */
using Resources;

namespace Gandalf.Consent
{
    /// <summary>
    /// Keys of the string table entries the consent pages show, for <see cref="Gandalf.Classes.StringsIds"/>.
    /// </summary>
    public static class LanguageStrings
    {
        public const string ConsentDefaultTitle = nameof(Strings.ConsentDefaultTitle);
        public const string ConsentExpiredRenewalTitleExpired = nameof(Strings.ConsentExpiredRenewalTitleExpired);
        public const string ConsentExpiredRenewalTitleRenewal = nameof(Strings.ConsentExpiredRenewalTitleRenewal);
        public const string ConsentOverviewCaptionErrorMsgNoCloud = nameof(Strings.ConsentOverviewCaptionErrorMsgNoCloud);
        public const string ConsentPopupBodyErrorMsgServiceDown1 = nameof(Strings.ConsentPopupBodyErrorMsgServiceDown1);
        public const string ConsentPopupTitle = nameof(Strings.ConsentPopupTitle);
        public const string ConsentPopupToolbarItemNext = nameof(Strings.ConsentPopupToolbarItemNext);
        public const string ROSNewRSRButtonNext = nameof(Strings.ROSNewRSRButtonNext);
        public const string ROSNewRSRButtonPrevious = nameof(Strings.ROSNewRSRButtonPrevious);
        public const string RemoteOptimizationRFXInstallationButtonStart = nameof(Strings.RemoteOptimizationRFXInstallationButtonStart);
    }
}
