/*
 * Pairs AccessoryPairingPairWithDeviceViewModel with BaseAccessoryPairingFragment and adds no
 * members, so that base supplies its controls, bindings and layout.
 */
using Android.Views;
using Gandalf.Accessory.Pairing.ViewModels;
using Gandalf.Droid.Areas.Accessory.Pairing.Base;

namespace Gandalf.Droid.Areas.Accessory.Pairing
{
    public class AccessoryPairingPairWithDeviceFragment : BaseAccessoryPairingFragment<AccessoryPairingPairWithDeviceFragment, AccessoryPairingPairWithDeviceViewModel>
    {

    }
}
