/*
 * View model for the single-button dialog about lost hearing instruments. After the base setup it
 * sets the title, message and primary label. Unlike the other dialogs, it never sets the secondary
 * action as visible. Its primary command raises the hearing-instruments-not-connected try-again
 * event, which the error screen in this document uses to restart its search timer.
 */
using Gandalf.Accessory.Pairing.Interfaces;
using Gandalf.Accessory.Pairing.Navigation.NavigationEvents;
using Gandalf.Base;
using Gandalf.Classes;
using Gandalf.Accessory.Pairing.Base;
using MvvmCross.Navigation;
using System.Threading.Tasks;

namespace Gandalf.Accessory.Pairing.ViewModels.Dialogs;

public class AccessoryPairingHIsNotConnectedDialogViewModel : BaseAccessoryPairingDialogViewModel
{
    public AccessoryPairingHIsNotConnectedDialogViewModel(IMvxNavigationService navigationService,IAccessoryPairingManager accessoryPairingManager) : base(navigationService,accessoryPairingManager)
    {
        
    }

    public override async Task Initialize()
    {
        await base.Initialize();

        Title.Text = new StringsIds("ConnectivityMainTitle");
        Message.Text = new StringsIds("ConnectivityInfoBothHILost");
        PrimaryAction.Label.Text = new StringsIds("NoHearingAidsMainButton");
    }

    protected override Task DoPrimaryCommand()
    {
        _accessoryPairingManager.FlowNavigationEvents.RaiseHearingInstrumentsNotConnectedDialog_TryAgain();
        return Task.CompletedTask;
    }
}
