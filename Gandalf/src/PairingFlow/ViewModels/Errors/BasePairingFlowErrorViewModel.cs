/*
 * Base for error screens without steps; it adds a once-only way to tell the pairing flow's error
 * reporter that the error is cleared.
 */
using Gandalf.PairingFlow.Interfaces;
using MvvmCross.Navigation;

namespace Gandalf.PairingFlow.ViewModels.Errors
{
    public class BasePairingFlowErrorViewModel : BasePairingFlowViewModel
    {
        private bool _didRaiseErrorCleared;

        protected BasePairingFlowErrorViewModel(IMvxNavigationService navigationService, IPairingFlowManager pairingFlowManager) : base(navigationService, pairingFlowManager)
        {
        }

        protected void RaiseErrorCleared()
        {
            // The flag makes repeat calls on the same instance report the clearing only once, even
            // when several triggers fire.
            if (!_didRaiseErrorCleared)
            {
                _didRaiseErrorCleared = true;

                PairingFlowManager.PairingFlowErrorReporter.RaiseErrorCleared();
            }
        }
    }
}
