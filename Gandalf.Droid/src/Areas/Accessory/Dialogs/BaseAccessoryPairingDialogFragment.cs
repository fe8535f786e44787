/*
 * Abstract base for pairing dialogs. It adds no members and only narrows the view model type to
 * BaseAccessoryPairingDialogViewModel on top of AccessoryBaseDialogFragment.
 */
using Gandalf.Accessory.Pairing.Base;
using Gandalf.Droid.Areas.Accessory.Base;

namespace Gandalf.Droid.Areas.Accessory.Dialogs
{
    public abstract class BaseAccessoryPairingDialogFragment<TFragment, TViewModel> :
        AccessoryBaseDialogFragment<TFragment, TViewModel>
            where TFragment : BaseAccessoryPairingDialogFragment<TFragment, TViewModel>
            where TViewModel : BaseAccessoryPairingDialogViewModel
    { }
}
