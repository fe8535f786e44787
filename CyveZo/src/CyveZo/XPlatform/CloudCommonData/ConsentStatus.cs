/*
 * Consent states; CloudAgent answers only Unknown, ConsentRequired, Accepted or Declined.
 */
namespace CyveZo.XPlatform.CloudCommonData
{
    public enum ConsentStatus
    {
        Unknown,
        ConsentRequired,
        Accepted,
        Declined,
        Expired,
        MigratedConsent,
    }
}
