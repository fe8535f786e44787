/*
 * View model for the dialog that asks whether to stop accessory pairing or go on with it. It first
 * runs the base setup, then sets the title, message and two button labels from string ids. Each
 * button only raises the matching cancel or resume event on the pairing manager's flow navigation
 * events and completes at once, so whoever listens to those events decides where the flow goes.
 */
using Gandalf.Accessory.Pairing.Interfaces;
using Gandalf.Accessory.Pairing.Navigation.NavigationEvents;
using Gandalf.Base;
using Gandalf.Classes;
using Gandalf.Accessory.Pairing.Base;
using MvvmCross.Navigation;
using System.Threading.Tasks;

namespace Gandalf.Accessory.Pairing.ViewModels.Dialogs;

public class AccessoryPairingCancelFlowDialogViewModel : BaseAccessoryPairingDialogViewModel
{
    public AccessoryPairingCancelFlowDialogViewModel(IMvxNavigationService navigationService,IAccessoryPairingManager accessoryPairingManager) : base(navigationService, accessoryPairingManager)
    {
    }

    public override async Task Initialize()
    {
        await base.Initialize();

        Title.Text = new StringsIds("ACCPopupCancelHeader");
        Message.Text = new StringsIds("ACCPopupCancelBody");
        PrimaryAction.Label.Text = new StringsIds("ResponseOptionsCancelCaption");
        // The second button is shown because of this flag, and its label is set just after.
        SecondaryActionVisible = true;
        SecondaryAction.Label.Text = new StringsIds("ACCButtonResume");
    }

    protected override Task DoPrimaryCommand()
    {
        _accessoryPairingManager.FlowNavigationEvents.RaiseCancelPairingDialog_Cancel();
        return Task.CompletedTask;
    }

    protected override Task DoSecondaryCommand()
    {
        _accessoryPairingManager.FlowNavigationEvents.RaiseCancelPairingDialog_Resume();
        return Task.CompletedTask;
    }

}
