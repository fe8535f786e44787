/*
 * Success screen of the firmware update flow. Everything is inherited from
 * BaseAccessoryFirmwareUpdateFragment; only the view model type is set here.
 */
using Gandalf.Accessory.FirmwareUpdate.ViewModels;
using Gandalf.Droid.Areas.Accessory.FirmwareUpdate.Base;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Gandalf.Droid.Areas.Accessory.FirmwareUpdate
{
    public class AccessoryFirmwareUpdateSuccessFragment : BaseAccessoryFirmwareUpdateFragment<AccessoryFirmwareUpdateSuccessFragment, AccessoryFirmwareUpdateSuccessViewModel>
    {
        // Constructors

        public AccessoryFirmwareUpdateSuccessFragment() :
            base() { }
    }
}
