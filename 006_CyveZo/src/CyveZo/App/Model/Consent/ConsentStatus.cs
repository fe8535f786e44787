namespace CyveZo.App.Model.Consent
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
