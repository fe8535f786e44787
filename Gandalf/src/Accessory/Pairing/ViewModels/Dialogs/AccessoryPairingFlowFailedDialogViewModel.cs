/*
 * View model for the dialog shown when pairing failed. It offers a retry button and a visible
 * cancel button, both labelled from string ids. Each command raises the matching retry or cancel
 * event on the pairing manager's flow navigation events and returns an already completed task.
 * Whatever handles those events decides how the pairing flow continues.
 */
using Gandalf.Accessory.Pairing.Interfaces;
using Gandalf.Accessory.Pairing.Navigation.NavigationEvents;
using Gandalf.Base;
using Gandalf.Classes;
using Gandalf.Accessory.Pairing.Base;
using MvvmCross.Navigation;
using System.Threading.Tasks;

namespace Gandalf.Accessory.Pairing.ViewModels.Dialogs;

public class AccessoryPairingFlowFailedDialogViewModel : BaseAccessoryPairingDialogViewModel
{
    public AccessoryPairingFlowFailedDialogViewModel(IMvxNavigationService navigationService,IAccessoryPairingManager accessoryPairingManager) : base(navigationService, accessoryPairingManager)
    {
       
    }

    public override async Task Initialize()
    {
        await base.Initialize();

        Title.Text = new StringsIds("ACCPopupFailedHeader");
        Message.Text = new StringsIds("ACCPopupFailedBody");
        PrimaryAction.Label.Text = new StringsIds("EntryflowButtonRetry");
        SecondaryActionVisible = true;
        SecondaryAction.Label.Text = new StringsIds("FavoriteDetailsButtonCancel");
    }

    protected override Task DoPrimaryCommand()
    {
        _accessoryPairingManager.FlowNavigationEvents.RaisePairingFailedDialog_Retry();
        return Task.CompletedTask;
    }

    protected override Task DoSecondaryCommand()
    {
        _accessoryPairingManager.FlowNavigationEvents.RaisePairingFailedDialog_Cancel();
        return Task.CompletedTask;
    }
}
