/*
 * Adds a Steps collection to the pairing-flow base view model for screens that list steps.
 */
using System.Collections.ObjectModel;
using Gandalf.Classes;
using Gandalf.PairingFlow.Interfaces;
using MvvmCross.Navigation;

namespace Gandalf.PairingFlow.ViewModels
{
    public abstract class BasePairingFlowStepsViewModel : BasePairingFlowViewModel
    {
        /// <summary>
        /// Not set here, so it stays null until a subclass assigns it through the protected setter.
        /// </summary>
        public virtual ObservableCollection<StepModel> Steps { get; protected set; }

        // -- Constructors: BasePairingFlowViewModel -------------------------------------------------------------------
        protected BasePairingFlowStepsViewModel(IMvxNavigationService navigationService, IPairingFlowManager pairingFlowManager) : base(navigationService, pairingFlowManager)
        {
        }
    }
}
