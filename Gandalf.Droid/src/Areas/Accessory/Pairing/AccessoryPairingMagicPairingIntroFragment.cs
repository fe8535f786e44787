/*
 * Pairs AccessoryPairingMagicPairingIntroViewModel with BaseAccessoryPairingFlowStepsFragment and
 * adds no members, so the step list, indicator and layout all come from that base.
 */
using Android.Views;
using Gandalf.PairingCenter.ViewModels;
using Gandalf.Accessory.Pairing.ViewModels;
using Gandalf.Droid.Areas.Accessory.Pairing.Base;

namespace Gandalf.Droid.Areas.Accessory.Pairing
{
    public class AccessoryPairingMagicPairingIntroFragment : BaseAccessoryPairingFlowStepsFragment<AccessoryPairingMagicPairingIntroFragment, AccessoryPairingMagicPairingIntroViewModel>
    {

    }
}
