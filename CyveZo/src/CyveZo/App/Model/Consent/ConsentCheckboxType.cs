/*
 * Kinds of consent checkbox. Mandatory is 0, the default of an unset field.
 */
namespace CyveZo.App.Model.Consent
{
    public enum ConsentCheckboxType
    {
        Mandatory,
        Services,
        Analytics,
    }
}
