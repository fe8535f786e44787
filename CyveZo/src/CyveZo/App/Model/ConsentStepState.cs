/*
 * States of one consent step. None is 0, the default.
 */
namespace CyveZo.App.Model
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
