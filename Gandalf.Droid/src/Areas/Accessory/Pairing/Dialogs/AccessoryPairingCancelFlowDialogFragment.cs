/*
 * Pairs AccessoryPairingCancelFlowDialogViewModel with BaseAccessoryPairingDialogFragment and adds
 * no members, so the dialog's content, bindings and presentation all come from that base.
 */
using Android.Views;
using Gandalf.Accessory.Pairing.ViewModels.Dialogs;
using Gandalf.Droid.Areas.Accessory.Dialogs;
using MvvmCross.Platforms.Android;

namespace Gandalf.Droid.Areas.Accessory.Pairing.Dialogs
{
    public class AccessoryPairingCancelFlowDialogFragment : BaseAccessoryPairingDialogFragment<AccessoryPairingCancelFlowDialogFragment, AccessoryPairingCancelFlowDialogViewModel>
    {
     
    }
}
