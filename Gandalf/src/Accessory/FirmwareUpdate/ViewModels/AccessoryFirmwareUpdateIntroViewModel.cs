/*
 * Intro screen of the firmware update: it fills in the install-time text, the continue button and
 * the device image, and its continue button raises the event that the flow manager answers by
 * opening the steps screen.
 */
using System.Threading.Tasks;
using Gandalf.Accessory.FirmwareUpdate.Base;
using Gandalf.Accessory.FirmwareUpdate.Interfaces;
using Gandalf.Classes;
using MvvmCross.Navigation;

namespace Gandalf.Accessory.FirmwareUpdate.ViewModels
{
    public class AccessoryFirmwareUpdateIntroViewModel : BaseAccessoryFirmwareUpdateViewModel
    {
        public AccessoryFirmwareUpdateIntroViewModel(IMvxNavigationService navigationService, IAccessoryFirmwareUpdateManager flowManager)
            : base(navigationService, flowManager)
        { }

        public override async Task Initialize()
        {
            await base.Initialize();

            Title.Text = new StringsIds("RFUInstructionApproxInstallationTime");
            Description.Text = new StringsIds("ROSRftInstallStayInApp");
            PrimaryAction.Label.Text = new StringsIds("EntryflowButtonContinue");
            ImagePath = GetDeviceImage();
            PrimaryActionVisible = true;
        }

        /// <summary>
        /// The continue event is raised first and the base command still runs afterwards.
        /// </summary>
        protected override Task DoPrimaryCommand()
        {
            FlowManager.FlowNavigationEvents.RaiseUserTappedContinueFromIntroView();
            return base.DoPrimaryCommand();
        }
    }
}
