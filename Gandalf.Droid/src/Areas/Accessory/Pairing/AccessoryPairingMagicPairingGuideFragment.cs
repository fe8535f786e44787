/*
 * Pairs AccessoryPairingMagicPairingGuideViewModel with BaseAccessoryPairingFlowStepsFragment, so
 * the screen shows that base's step list, activity indicator and layout unchanged.
 */
using Android.Views;
using Gandalf.Accessory.Pairing.ViewModels;
using Gandalf.Droid.Areas.Accessory.Pairing.Base;

namespace Gandalf.Droid.Areas.Accessory.Pairing
{
    public class AccessoryPairingMagicPairingGuideFragment : BaseAccessoryPairingFlowStepsFragment<AccessoryPairingMagicPairingGuideFragment, AccessoryPairingMagicPairingGuideViewModel>
    {
     
    }
}
