/*
 * Pairs AccessoryPairingMagicPairingViewModel with BaseAccessoryPairingFlowStepsFragment, so the
 * screen gets that base's step list, activity indicator and layout unchanged.
 */
using Android.Views;
using Gandalf.Accessory.Pairing.ViewModels;
using Gandalf.Droid.Areas.Accessory.Pairing.Base;

namespace Gandalf.Droid.Areas.Accessory.Pairing
{
    public class AccessoryPairingMagicPairingFragment : BaseAccessoryPairingFlowStepsFragment<AccessoryPairingMagicPairingFragment, AccessoryPairingMagicPairingViewModel>
    {

    }
}
