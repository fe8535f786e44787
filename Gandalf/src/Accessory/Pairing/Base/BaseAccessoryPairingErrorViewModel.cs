/*
 * Base for pairing screens that show an error and report when it is cleared. The clear is reported
 * at most once per instance: first a subclass hook runs, then the reporter's ErrorCleared event is
 * raised.
 */
using Gandalf.Accessory.Demo;
using Gandalf.Accessory.Pairing.Interfaces;
using MvvmCross.Navigation;

namespace Gandalf.Accessory.Pairing.Base
{
    public class BaseAccessoryPairingErrorViewModel : BaseAccessoryPairingViewModel
    {
        private bool _didRaiseErrorCleared;

        protected BaseAccessoryPairingErrorViewModel(IMvxNavigationService navigationService, IAccessoryPairingManager accessoryPairingManager, IDemoAccessoryManager demoAccessoryManager)
            : base(navigationService, accessoryPairingManager, demoAccessoryManager)
        {
        }

        protected void RaiseErrorCleared()
        {
            // Later calls do nothing, so listeners never see a duplicate clear from the same
            // screen.
            if (!_didRaiseErrorCleared)
            {
                _didRaiseErrorCleared = true;
                // Runs before the reporter event, so subclass state is updated before listeners
                // react.
                OnErrorCleared();
                _accessoryPairingManager.ErrorReporter.RaiseErrorCleared();
            }
        }

        protected virtual void OnErrorCleared() { }
    }
}
