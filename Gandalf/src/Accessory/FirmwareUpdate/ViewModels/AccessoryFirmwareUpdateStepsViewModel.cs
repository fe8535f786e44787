/*
 * Checklist screen that follows the intro: it lists two instruction steps with empty first
 * arguments, and its accept button raises the start-update event. The flow manager answers that
 * event with a fresh battery check before opening the progress or low-battery screen.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Gandalf.Accessory.FirmwareUpdate.Base;
using Gandalf.Accessory.FirmwareUpdate.Interfaces;
using Gandalf.Classes;
using MvvmCross.Navigation;

namespace Gandalf.Accessory.FirmwareUpdate.ViewModels
{
    public class AccessoryFirmwareUpdateStepsViewModel : BaseAccessoryFirmwareUpdateViewModel
    {
        public AccessoryFirmwareUpdateStepsViewModel(IMvxNavigationService navigationService, IAccessoryFirmwareUpdateManager flowManager)
            : base(navigationService, flowManager)
        { }

        public ObservableCollection<StepModel> Steps { get; protected set; }

        public override async Task Initialize()
        {
            await base.Initialize();

            Title.Text = new StringsIds("RemoteInstallationInstructionsTitlePleaseBeAware");
            ImagePath = GetDeviceImage();
            Steps = new ObservableCollection<StepModel>
            {
                StepModel.CreateStepModelWithLabel(string.Empty, new StringsIds("RFUInstructionBeforeChecklist3")),
                StepModel.CreateStepModelWithLabel(string.Empty, new StringsIds("ACCRFUBullet2"))
            };

            PrimaryAction.Label.Text = new StringsIds("RFUInstructionButtonAcceptAndContinue");
            PrimaryActionVisible = true;
        }

        /// <summary>
        /// Returns a completed task without calling the base command, unlike the intro and success
        /// screens; the next screen is chosen by the flow manager.
        /// </summary>
        protected override Task DoPrimaryCommand()
        {
            FlowManager.FlowNavigationEvents.RaiseUserTappedStartFirmwareUpdate();
            return Task.CompletedTask;
        }
    }
}
