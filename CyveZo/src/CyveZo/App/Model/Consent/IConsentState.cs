using CyveZo.App.Model;
namespace CyveZo.App.Model.Consent
{
    /// <summary>
    /// A state of the consent flow.
    /// </summary>
    public interface IConsentState
    {
        void Enter();

        void StepState(ConsentStepState state);

        void Exit();
    }
}
