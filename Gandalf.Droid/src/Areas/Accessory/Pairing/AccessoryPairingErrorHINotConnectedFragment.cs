/*
 * Pairs AccessoryPairingErrorHINotConnectedViewModel with BaseAccessoryPairingFragment and adds no
 * members, so its controls, bindings and layout come from that base.
 */
using Android.Views;
using Gandalf.Accessory.Pairing.ViewModels.Errors;
using Gandalf.Droid.Areas.Accessory.Pairing.Base;

namespace Gandalf.Droid.Areas.Accessory.Pairing
{
    public class AccessoryPairingErrorHINotConnectedFragment : BaseAccessoryPairingFragment<AccessoryPairingErrorHINotConnectedFragment, AccessoryPairingErrorHINotConnectedViewModel>
    {

    }
}
