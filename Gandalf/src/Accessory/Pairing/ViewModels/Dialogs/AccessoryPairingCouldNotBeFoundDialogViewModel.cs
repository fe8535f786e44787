/*
 * View model for the dialog shown when the accessory could not be found. After the base setup it
 * sets the title, message, a search button and a visible cancel button from string ids. The
 * primary command raises the search-again event and the secondary command raises the cancel event,
 * both on the pairing manager's flow navigation events. Neither command navigates itself, and both
 * return an already completed task.
 */
using Gandalf.Accessory.Pairing.Interfaces;
using Gandalf.Accessory.Pairing.Navigation.NavigationEvents;
using Gandalf.Base;
using Gandalf.Classes;
using Gandalf.Accessory.Pairing.Base;
using MvvmCross.Navigation;
using System.Threading.Tasks;

namespace Gandalf.Accessory.Pairing.ViewModels.Dialogs;

public class AccessoryPairingCouldNotBeFoundDialogViewModel : BaseAccessoryPairingDialogViewModel
{
    public AccessoryPairingCouldNotBeFoundDialogViewModel(IMvxNavigationService navigationService,IAccessoryPairingManager accessoryPairingManager) : base(navigationService,accessoryPairingManager)
    {
    }
        
    public override async Task Initialize()
    {
        // Awaited before the assignments below, so these texts replace any the base has set.
        await base.Initialize();

        Title.Text = new StringsIds("ACCPopupNotFoundHeader");
        Message.Text = new StringsIds("ACCPopupNotFoundBody");
        PrimaryAction.Label.Text = new StringsIds("DroidPairButtonSearch");
        SecondaryActionVisible = true;
        SecondaryAction.Label.Text = new StringsIds("CompatibilityButtonCancel");
    }

    protected override Task DoPrimaryCommand()
    {
        _accessoryPairingManager.FlowNavigationEvents.RaiseCouldNotBeFoundDialog_SearchAgain();
        return Task.CompletedTask;
    }

    protected override Task DoSecondaryCommand()
    {
        _accessoryPairingManager.FlowNavigationEvents.RaiseCouldNotBeFoundDialog_Cancel();
        return Task.CompletedTask;
    }
}
