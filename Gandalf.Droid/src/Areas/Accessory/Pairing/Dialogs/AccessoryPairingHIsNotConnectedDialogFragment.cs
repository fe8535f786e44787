/*
 * Pairs AccessoryPairingHIsNotConnectedDialogViewModel with BaseAccessoryPairingDialogFragment and
 * adds no members, so that base supplies the dialog's content, bindings and presentation.
 */
using Android.Views;
using Gandalf.Accessory.Pairing.ViewModels.Dialogs;
using Gandalf.Droid.Areas.Accessory.Dialogs;
using MvvmCross.Platforms.Android;

namespace Gandalf.Droid.Areas.Accessory.Pairing.Dialogs
{
    public class AccessoryPairingHIsNotConnectedDialogFragment : BaseAccessoryPairingDialogFragment<AccessoryPairingHIsNotConnectedDialogFragment, AccessoryPairingHIsNotConnectedDialogViewModel>
    {
     
    }
}
