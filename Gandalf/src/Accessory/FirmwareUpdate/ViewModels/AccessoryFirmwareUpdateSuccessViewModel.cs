/*
 * Success screen reached once the device advertised the new version: it hides the right navigation
 * action and shows a checkmark image with success texts. Its close button raises the
 * close-to-installation-completed event.
 */
using System.Threading.Tasks;
using Gandalf.Accessory.FirmwareUpdate.Base;
using Gandalf.Accessory.FirmwareUpdate.Interfaces;
using Gandalf.Classes;
using MvvmCross.Navigation;

namespace Gandalf.Accessory.FirmwareUpdate.ViewModels
{
    public class AccessoryFirmwareUpdateSuccessViewModel : BaseAccessoryFirmwareUpdateViewModel
    {
        public AccessoryFirmwareUpdateSuccessViewModel(IMvxNavigationService navigationService, IAccessoryFirmwareUpdateManager flowManager)
            : base(navigationService, flowManager)
        { }

        public override async Task Initialize()
        {
            await base.Initialize();

            RightNavigationBarActionVisible = false;
            ImagePath = "fit_pic_checkmark";

            Title.Text = new StringsIds("RemoteOptimizationRFXInstallationTitleInstallSuccessful");
            Description.Text = new StringsIds("RFUMessageInstallSuccessful");

            PrimaryAction.Label.Text = new StringsIds("DialogClose");
            PrimaryActionVisible = true;
        }

        /// <summary>
        /// The close event goes out first, then the base command runs.
        /// </summary>
        protected override Task DoPrimaryCommand()
        {
            FlowManager.FlowNavigationEvents.RaiseUserTappedCloseToInstallationCompleted();
            return base.DoPrimaryCommand();
        }
    }
}
