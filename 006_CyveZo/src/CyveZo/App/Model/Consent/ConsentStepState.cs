namespace CyveZo.App.Model.Consent
{
    public enum ConsentStepState
    {
        None,
        NotYetSelected,
        Accepted,
        Declined,
        Denied,
        HideStep,
    }
}
