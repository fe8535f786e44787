/*
 * End state of the flow; Enter, StepState and Exit all do nothing here.
 */
namespace Gandalf.Consent.States
{
    public class Done : ConsentState
    {
        public Done(ConsentContext consentContext) : base(consentContext)
        {
        }

        public override void Exit()
        {
        }
    }
}
