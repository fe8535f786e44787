/*
 * Pairs AccessoryFirmwareUpdateBatteryLowViewModel with BaseAccessoryFirmwareUpdateFragment and
 * adds no members, so its controls, bindings and layout all come from that base.
 */
using Android.Views;
using Gandalf.Accessory.FirmwareUpdate.ViewModels.Errors;
using Gandalf.Droid.Areas.Accessory.FirmwareUpdate.Base;

namespace Gandalf.Droid.Areas.Accessory.FirmwareUpdate
{
    public class AccessoryFirmwareUpdateBatteryLowFragment : BaseAccessoryFirmwareUpdateFragment<AccessoryFirmwareUpdateBatteryLowFragment, AccessoryFirmwareUpdateBatteryLowViewModel>
    {
     
    }
}
