/*
 * Intro screen of the firmware update flow. Layout, bindings and presentation are all inherited
 * from BaseAccessoryFirmwareUpdateFragment; only the view model type is fixed here.
 */
using Gandalf.Accessory.FirmwareUpdate.ViewModels;
using Gandalf.Droid.Areas.Accessory.FirmwareUpdate.Base;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Gandalf.Droid.Areas.Accessory.FirmwareUpdate
{
    public class AccessoryFirmwareUpdateIntroFragment : BaseAccessoryFirmwareUpdateFragment<AccessoryFirmwareUpdateIntroFragment, AccessoryFirmwareUpdateIntroViewModel>
    {
        // Constructors

        public AccessoryFirmwareUpdateIntroFragment() :
            base() { }
    }
}
