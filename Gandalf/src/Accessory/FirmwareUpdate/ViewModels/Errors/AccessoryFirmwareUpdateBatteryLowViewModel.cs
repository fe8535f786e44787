/*
 * Low-battery stop screen, which the flow manager opens when the advertised battery level is below
 * 3, either at the start or when the update is started. Both of its actions close this screen.
 */
using System.Threading.Tasks;
using Gandalf.Accessory.FirmwareUpdate.Base;
using Gandalf.Accessory.FirmwareUpdate.Interfaces;
using Gandalf.Classes;
using MvvmCross.Navigation;

namespace Gandalf.Accessory.FirmwareUpdate.ViewModels.Errors
{
    public class AccessoryFirmwareUpdateBatteryLowViewModel : BaseAccessoryFirmwareUpdateViewModel
    {
        public AccessoryFirmwareUpdateBatteryLowViewModel(IMvxNavigationService navigationService, IAccessoryFirmwareUpdateManager flowManager) 
            : base(navigationService, flowManager)
        { }

        public override async Task Initialize()
        {
            await base.Initialize();
            ImagePath = "accessory_low_battery";
            NavigationBarTitleLabel.Text = new StringsIds("RemoteOptimizationRFUUpdateTitle");
            Title.Text = new StringsIds("WatchLowBat");  
            Description.Text = new StringsIds("RFUInstructionsLowBattery");
            PrimaryAction.Label.Text = new StringsIds("ConsentPopupToolbarItemExit");
            PrimaryActionVisible = true;
        }

        /// <summary>
        /// The base command runs first, then this screen closes itself.
        /// </summary>
        protected override async Task DoPrimaryCommand()
        {
            await base.DoPrimaryCommand();
            await NavigationService.Close(this);
        }

        /// <summary>
        /// Closes directly, without the base command that the primary action runs first.
        /// </summary>
        protected override async Task DoRightNavigationBarCommand()
        {
            await NavigationService.Close(this);
        }

    }
}
