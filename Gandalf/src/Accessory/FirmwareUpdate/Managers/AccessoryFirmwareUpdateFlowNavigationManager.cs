/*
 * Drives the accessory firmware update screens. StartAsync stores the device and opens either the
 * low-battery screen or the intro screen. After that, each move is a reaction to an event that
 * view models raise on the shared flow events object. Continue on the intro leads to the steps
 * screen, and starting the update leads to the progress or low-battery screen. Success leads to
 * the success screen, failure to the failed screen or an error dialog, and retry back to the
 * progress screen. Each navigation carries the current AccessoryDevice, and every handler wired in
 * AttachFlowNavigationEvents is removed in DetachFlowNavigationEvents.
 */
using System;
using System.Threading.Tasks;
using Gandalf.Accessory.Dialogs;
using Gandalf.Accessory.FirmwareUpdate.Interfaces;
using Gandalf.Accessory.FirmwareUpdate.ViewModels;
using Gandalf.Accessory.FirmwareUpdate.ViewModels.Errors;
using Gandalf.Managers.FlowNavigationManager;
using MvvmCross;
using MvvmCross.Navigation;
using CyveZo.App.Accessory.Device;

namespace Gandalf.Accessory.FirmwareUpdate.Managers
{
    public class AccessoryFirmwareUpdateFlowNavigationManager
        : BaseFlowNavigationManager<IAccessoryDevice>
    {
        /// <summary>
        /// Compared with the advertised BatteryLevel: a level of 2 opens the low-battery screen,
        /// while 3 or more goes ahead.
        /// </summary>
        private const int LowBatteryLimit = 3;

        private readonly IMvxNavigationService _navigationService;

        protected IAccessoryFirmwareUpdateFlowNavigationEvents _flowNavigationEvents;

        /// <summary>
        /// Set only when the confirm-failure dialog closes with true, just before the exit event is
        /// raised.
        /// </summary>
        public bool FailedToConfirm { get; private set; } = false;
        /// <summary>
        /// Passed along in every navigation parameter and read by both battery checks, so it must
        /// be set, normally by StartAsync, before any handler runs.
        /// </summary>
        public IAccessoryDevice AccessoryDevice { get; set; }

        public AccessoryFirmwareUpdateFlowNavigationManager(
            IMvxNavigationService navigationService, 
            IGNPresenter presenter,
            IAccessoryFirmwareUpdateFlowNavigationEvents flowNavigationEvents)
            : base(navigationService, presenter)
        {
            this._navigationService = navigationService;
            this._flowNavigationEvents = flowNavigationEvents ?? throw new ArgumentNullException(nameof(flowNavigationEvents));
        }

        protected override void AttachFlowNavigationEvents()
        {
            _flowNavigationEvents.UserTappedContinueFromIntroView += FlowNavigationEvents_UserTappedContinueFromIntroViewAsync;
            _flowNavigationEvents.UserTappedStartFirmwareUpdate += FlowNavigationEvents_UserTappedStartFirmwareUpdate;
            _flowNavigationEvents.FirmwareUpdateSucceeded += FlowNavigationEvents_FirmwareUpdateSucceeded;
            _flowNavigationEvents.FirmwareUpdateFailed += FlowNavigationEvents_FirmwareUpdateFailed;
            _flowNavigationEvents.UserTappedRetryOnFirmwareUpdateFailed += FlowNavigationEvents_UserTappedRetryOnFirmwareUpdateFailed;
        }

        protected override void DetachFlowNavigationEvents()
        {
            _flowNavigationEvents.UserTappedContinueFromIntroView -= FlowNavigationEvents_UserTappedContinueFromIntroViewAsync;
            _flowNavigationEvents.UserTappedStartFirmwareUpdate -= FlowNavigationEvents_UserTappedStartFirmwareUpdate;
            _flowNavigationEvents.FirmwareUpdateSucceeded -= FlowNavigationEvents_FirmwareUpdateSucceeded;
            _flowNavigationEvents.FirmwareUpdateFailed -= FlowNavigationEvents_FirmwareUpdateFailed;
            _flowNavigationEvents.UserTappedRetryOnFirmwareUpdateFailed -= FlowNavigationEvents_UserTappedRetryOnFirmwareUpdateFailed;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Wraps the view model type, the back button flag and the current AccessoryDevice in one
        /// parameter object; by default the back button is off and the page is not modal.
        /// </summary>
        protected async Task NavigateAsync(Type viewModelType, bool backButtonIsEnabled = false, bool isModal = false)
        {
            await NavigateAsync(new FlowNavigationParameters<IAccessoryDevice>(viewModelType, backButtonIsEnabled, AccessoryDevice), isModal);
        }

        /// <summary>
        /// Returns an already completed task: StartNavigation is async void, so the first
        /// navigation is not awaited and its exceptions do not reach this task.
        /// </summary>
        public Task StartAsync(IAccessoryDevice accessoryDevice)
        {
            AccessoryDevice = accessoryDevice;
            StartNavigation();
            return Task.CompletedTask;
        }

        private async void StartNavigation()
        {
            // If AdvertisementPackage is null, the lifted comparison is false, so the intro opens
            // rather than the low-battery screen.
            if (AccessoryDevice.AdvertisementPackage?.BatteryLevel < LowBatteryLimit)
            {
                await NavigateAsync(typeof(AccessoryFirmwareUpdateBatteryLowViewModel));
            }
            else
            {
                await NavigateAsync(typeof(AccessoryFirmwareUpdateIntroViewModel));
            }
        }

        private async void FlowNavigationEvents_UserTappedContinueFromIntroViewAsync(object sender, EventArgs e)
        {
            await NavigateAsync(typeof(AccessoryFirmwareUpdateStepsViewModel));
        }

        private async void FlowNavigationEvents_UserTappedStartFirmwareUpdate(object sender, EventArgs e)
        {
            // The battery is read again here, so a level that has dropped below 3 since the intro
            // still stops the flow before the progress screen.
            if (AccessoryDevice.AdvertisementPackage?.BatteryLevel < LowBatteryLimit)
            {
                await NavigateAsync(typeof(AccessoryFirmwareUpdateBatteryLowViewModel));
            }
            else
            {
                await NavigateAsync(typeof(AccessoryFirmwareUpdateProgressViewModel));
            }
        }

        private async void FlowNavigationEvents_FirmwareUpdateSucceeded(object sender, EventArgs e)
        {
            await NavigateAsync(typeof(AccessoryFirmwareUpdateSuccessViewModel));
        }

        /// <summary>
        /// True comes from a transfer whose new version could not be confirmed: an error dialog
        /// opens, and only a true close result sets FailedToConfirm and raises the exit event,
        /// while false does nothing more. False opens the failed screen.
        /// </summary>
        private async void FlowNavigationEvents_FirmwareUpdateFailed(object sender, bool confirmFailed)
        {
            if (confirmFailed)
            {
                // Built through the IoC container so that, after navigating to it, its close
                // result can be awaited on CloseCompletionSource.
                var viewModel = Mvx.IoCProvider.IoCConstruct<AccessoryFirmwareUpdateErrorDialogViewModel>();
                await _navigationService.Navigate(viewModel);
                
                if ((bool)await viewModel.CloseCompletionSource.Task)
                {
                    FailedToConfirm = true;
                    this._flowNavigationEvents.RaiseUserTappedExitOnFirmwareUpdateFailed();
                }
            }
            else
            {
                await NavigateAsync(typeof(AccessoryFirmwareUpdateFailedViewModel));
            }
        }

        /// <summary>
        /// Reopens the progress screen directly; unlike the start path, no battery level is read
        /// here.
        /// </summary>
        private async void FlowNavigationEvents_UserTappedRetryOnFirmwareUpdateFailed(object sender, EventArgs e)
        {
            await NavigateAsync(typeof(AccessoryFirmwareUpdateProgressViewModel));
        }
    }
}
