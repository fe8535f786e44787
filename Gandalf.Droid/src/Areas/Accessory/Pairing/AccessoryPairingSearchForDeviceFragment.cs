/*
 * Pairs AccessoryPairingSearchForDeviceViewModel with BaseAccessoryPairingFlowStepsFragment, so it
 * shows that base's step list and layout unchanged.
 */
using Gandalf.Accessory.Pairing.ViewModels;
using Gandalf.Droid.Areas.Accessory.Pairing.Base;

namespace Gandalf.Droid.Areas.Accessory.Pairing
{
    public class AccessoryPairingSearchForDeviceFragment : BaseAccessoryPairingFlowStepsFragment<AccessoryPairingSearchForDeviceFragment, AccessoryPairingSearchForDeviceViewModel>
    {

    }
}
