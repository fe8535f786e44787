/*
 * Offers three vertically stacked choices for an accessory that must be paired with the phone:
 * pair, remove or cancel. Prepare stores the flow parameter and its device, and Initialize builds
 * the texts, with the title naming the device by its advertised name. Pairing and cancel both
 * close the current modal through the settings flow manager and stop that flow. Pairing then
 * starts the pairing manager on the device and raises its success event. Remove navigates to the
 * delete dialog within the same settings flow.
 */
using CyveZo.App.Accessory.Device;
using CyveZo.App.BLE;
using System.Threading.Tasks;
using Gandalf.Accessory.Order.Values;
using Gandalf.Accessory.Settings.Interfaces;
using Gandalf.Accessory.Settings.Page.Base;
using Gandalf.Extensions;
using Gandalf.Managers.FlowNavigationManager;
using Gandalf.Managers.FlowNavigationManager.Interfaces;
using MvvmCross.Navigation;
using System;
using Gandalf.Classes;
using Gandalf.Accessory.Base;
using Gandalf.Accessory.Pairing.Interfaces;

namespace Gandalf.Accessory.Dialogs
{
    public class AccessoryMagicPairingNeededDialogViewModel : BaseAccessoryDialogViewModel<AccessorySettingsFlowParameter>
    {
        private readonly IAccessorySettingsManager _flowManager;
        private readonly IAccessoryPairingManager _accessoryPairingManager;

        private IAccessoryDevice _device;

        public AccessoryMagicPairingNeededDialogViewModel(IMvxNavigationService navigationService, IAccessorySettingsManager flowManager, IAccessoryPairingManager accessoryPairingManager) : base(navigationService)
        {
            _accessoryPairingManager = accessoryPairingManager ?? throw new ArgumentNullException(nameof(accessoryPairingManager));
            _flowManager = flowManager ?? throw new ArgumentNullException(nameof(flowManager));
            // Registering as the current modal lets the later CloseCurrentModalViewModelAsync
            // calls on this flow navigation manager close this dialog.
            _flowManager.FlowNavigationManager.RegisterModalViewModelAsCurrent(this);
        }

        public override async Task Initialize()
        {
            await base.Initialize();


            Title.Text = new StringsIds(null, GetTitleText());
            Message.Text = new StringsIds("ACCPopupPairACCBody");
            PrimaryAction.Label.Text = new StringsIds("ConnectingNewHiNotificationPairButtonLabel");

            SecondaryActionVisible = true;
            SecondaryAction.Label.Text = new StringsIds("ACCButtonRemoveACC");

            TertiaryActionVisible = true;
            TertiaryAction.Label.Text = new StringsIds("CompatibilityButtonCancel");

            VerticalButtonAlignment = true;
        }

        /// <summary>
        /// Replaces the name token in the localized title with the local name from the device's BLE
        /// advertisement; it reads Parameter, so it works only after Prepare has stored it.
        /// </summary>
        private string GetTitleText()
        {
            var nameToken = "{$accessory.name}";

            var titleStringId = new StringsIds("ACCPopupPairACCHeader");
            var bleDeviceName = Parameter.Device.AdvertisementPackage.LocalName;

            return titleStringId.Text.Replace(nameToken, bleDeviceName);
        }

        public override void Prepare(AccessorySettingsFlowParameter parameter)
        {
            base.Prepare();

            Device = parameter.Device;
            Parameter = parameter;
        }

        public override float CustomBottomMargin => 20;

        public IAccessoryDevice Device
        {
            get => _device;
            set => SetProperty(ref _device, value);
        }

        protected override async Task DoPrimaryCommand()
        {
            // Closing the modal and stopping the settings flow are started without being awaited,
            // so pairing starts at once; the success event is raised only after Start completes.
            _flowManager.FlowNavigationManager.CloseCurrentModalViewModelAsync().FireAndForgetSafeAsync();
            _flowManager.Stop().FireAndForgetSafeAsync();

            await _accessoryPairingManager.Start(Device);

            _accessoryPairingManager.FlowNavigationEvents.RaisePairingMobilePhoneWithAccessorySucceeded();
        }

        protected override Task DoSecondaryCommand()
        {

            // The delete dialog receives the same flow parameter, so it acts on the same device.
            var deleteDialog = new FlowNavigationParameters<AccessorySettingsFlowParameter>(typeof(AccessoryDeleteDialogViewModel), false, Parameter);

            return _flowManager.FlowNavigationManager.NavigateAsync(deleteDialog,true);
        }

        protected override Task DoTertiaryCommand()
        {
            _flowManager.FlowNavigationManager.CloseCurrentModalViewModelAsync().FireAndForgetSafeAsync();
            return _flowManager.Stop();
        }
    }
}
