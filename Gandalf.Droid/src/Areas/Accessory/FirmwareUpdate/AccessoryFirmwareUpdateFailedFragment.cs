/*
 * Pairs AccessoryFirmwareUpdateFailedViewModel with BaseAccessoryFirmwareUpdateFragment and adds
 * no members, so its controls, bindings and layout come entirely from that base.
 */
using Android.Views;
using Gandalf.Accessory.FirmwareUpdate;
using Gandalf.Droid.Areas.Accessory.FirmwareUpdate.Base;

namespace Gandalf.Droid.Areas.Accessory.FirmwareUpdate
{
    public class AccessoryFirmwareUpdateFailedFragment : BaseAccessoryFirmwareUpdateFragment<AccessoryFirmwareUpdateFailedFragment, AccessoryFirmwareUpdateFailedViewModel>
    {
   
    }
}
