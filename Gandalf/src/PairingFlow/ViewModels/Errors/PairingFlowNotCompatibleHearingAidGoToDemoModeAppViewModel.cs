/*
 * Incompatibility screen whose primary button sends the user to demo mode. Initialize sets the
 * image, title and description keys, and the button raises the flow's demo-mode navigation event
 * instead of clearing the error.
 */
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.PairingFlow.Interfaces;
using Gandalf.ViewModels.Common;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace Gandalf.PairingFlow.ViewModels.Errors
{
    public class PairingFlowNotCompatibleHearingAidGoToDemoModeAppViewModel : BasePairingFlowErrorViewModel
    {
        public PairingFlowNotCompatibleHearingAidGoToDemoModeAppViewModel(IMvxNavigationService navigationService, IPairingFlowManager pairingFlowManager) : base(navigationService, pairingFlowManager)
        {
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            ImagePath = "connected_logo_l";
            Title.Text = new StringsIds("CompatibilityHeader1");
            Description.Text = new StringsIds("GCErrorMsgNotCompatible3");
        }

        protected override ButtonViewModel CreatePrimaryButton(IMvxCommand command, StringsIds text = null)
        {
            // The text argument is ignored; the label is always the SettingsListDemoMode key.
            return base.CreatePrimaryButton(command, new StringsIds("SettingsListDemoMode"));
        }

        protected override Task DoPrimaryCommand()
        {
            // Nothing here clears the error or closes the screen, so moving on is left to
            // listeners of this event.
            PairingFlowManager.FlowNavigationEvents.RaiseUserTappedGoToDemoMode();

            return Task.CompletedTask;
        }
    }
}
