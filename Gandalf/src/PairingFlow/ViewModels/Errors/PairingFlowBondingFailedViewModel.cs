/*
 * Error screen for failed bonding that keeps the base layout with the "searching_light" animation
 * and fixed title and button string keys; its primary button only reports the error as cleared.
 */
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.PairingFlow.Interfaces;
using Gandalf.ViewModels.Common;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace Gandalf.PairingFlow.ViewModels.Errors
{
    public class PairingFlowBondingFailedViewModel : BasePairingFlowErrorViewModel
    {
        public PairingFlowBondingFailedViewModel(IMvxNavigationService navigationService, IPairingFlowManager pairingFlowManager) : base(navigationService, pairingFlowManager)
        {
            AnimationPath = "searching_light";
        }

        /// <summary>
        /// The text passed in by the base is ignored, so the title is always the PairAcceptPairing
        /// key.
        /// </summary>
        protected override LabelViewModel CreateTitle(StringsIds text, FontStyle fontStyle)
        {
            return base.CreateTitle(new StringsIds("PairAcceptPairing"), fontStyle);
        }

        protected override ButtonViewModel CreatePrimaryButton(IMvxCommand command, StringsIds text = null)
        {
            return base.CreatePrimaryButton(command, new StringsIds("NoHearingAidsMainButton"));
        }

        protected override Task DoPrimaryCommand()
        {
            // Repeat taps report nothing more because of the base's once-only flag.
            RaiseErrorCleared();

            return Task.CompletedTask;
        }
    }
}
