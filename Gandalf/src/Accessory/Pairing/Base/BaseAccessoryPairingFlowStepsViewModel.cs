/*
 * Base for pairing screens that show a list of steps, adding only a Steps collection to the
 * standard pairing screen behaviour.
 */
using System.Collections.ObjectModel;
using Gandalf.Accessory.Demo;
using Gandalf.Accessory.Pairing.Interfaces;
using Gandalf.Classes;
using MvvmCross.Navigation;

namespace Gandalf.Accessory.Pairing.Base
{
    public class BaseAccessoryPairingFlowStepsViewModel : BaseAccessoryPairingViewModel
    {
        /// <summary>
        /// Null until a subclass sets it.
        /// </summary>
        public virtual ObservableCollection<StepModel> Steps { get; protected set; }
        public BaseAccessoryPairingFlowStepsViewModel(IMvxNavigationService navigationService, IAccessoryPairingManager accessoryPairingManager, IDemoAccessoryManager demoAccessoryManager)
            : base(navigationService, accessoryPairingManager, demoAccessoryManager)
        { }
    }
}
