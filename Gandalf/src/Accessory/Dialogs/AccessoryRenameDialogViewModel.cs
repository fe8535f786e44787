/*
 * Lets the user rename an accessory in a single-line editor seeded with its current name. The
 * rename button is enabled only while the typed name is non-empty and differs from the current
 * one. Confirming closes this modal, shows a spinner and sets the new name on the device from the
 * accessory manager, or on a temporary demo device in demo mode. On failure an error dialog is
 * shown, and choosing retry repeats the spinner and the rename until it succeeds or the user
 * cancels.
 */
using MvvmCross;
using MvvmCross.Navigation;
using Gandalf.ViewModels.Common;
using CyveZo.App.Accessory.Device;
using CyveZo.App.Accessory.Managers;
using System.Threading.Tasks;
using Gandalf.Extensions;
using Gandalf.Accessory.Settings.Interfaces;
using Gandalf.Classes;
using Gandalf.Accessory.Base;
using Gandalf.Accessory.Settings.Page.Base;
using System;
using Gandalf.Accessory.Demo;

namespace Gandalf.Accessory.Dialogs
{
    public class AccessoryRenameDialogViewModel : BaseAccessoryDialogViewModel<AccessorySettingsFlowParameter>
    {
        private readonly IGNPresenter _presenter;
        private readonly IAccessorySettingsManager _flowManager;
        private string _newNameWhileEditing;
        private IAccessoryDevice _device;

        public AccessoryRenameDialogViewModel(IMvxNavigationService navigationService, IGNPresenter presenter, IAccessoryManager accessoryManager, IAccessorySettingsManager flowManager) : base(navigationService, accessoryManager)
        {
            _presenter = presenter ?? throw new ArgumentNullException(nameof(presenter));
            _flowManager = flowManager ?? throw new ArgumentNullException(nameof(flowManager));
            _flowManager.FlowNavigationManager.RegisterModalViewModelAsCurrent(this);
        }


        public EditorViewModel Editor { get; set; }

        public float EditorHeight => 36;

        public float EditorMarginSide => 14.5f;
        public float EditorMarginTop => 15;
        public float EditorMarginBottom => 20f;

        public override async Task Initialize()
        {
            await base.Initialize();

            Title.Text = new StringsIds("ACCPopupRenameHeader");

            MessageVisible = false;
            // MaxByteLength bounds the name by its encoded byte length, not by its character
            // count.
            Editor = new EditorViewModel {InnerText = Device.Name, MaxByteLength = AccessorySettingsConfiguration.DeviceNameMaxByteLength, IsSingleLine = true};

            PrimaryAction.Label.Text = new StringsIds("EditProgramLabelRename");
            PrimaryAction.Enabled = false;

            SecondaryActionVisible = true;
            SecondaryAction.Label.Text = new StringsIds("CompatibilityButtonCancel");
        }

        public override void Prepare(AccessorySettingsFlowParameter parameter)
        {
            base.Prepare();
            Device = parameter.Device;
        }

        public string NewNameWhileEditing
        {
            get => _newNameWhileEditing;
            set
            {
                // Example: with the device named Left, typing Left or clearing the field disables
                // the button, while typing Right enables it.
                PrimaryAction.Enabled = !string.IsNullOrEmpty(value) && value != Device.Name;

                // PrimaryAction itself is not replaced, so this notification is raised explicitly
                // to make the view read its new Enabled state.
                RaisePropertyChanged(() => PrimaryAction);
                SetProperty(ref _newNameWhileEditing, value);
            }
        }

        public IAccessoryDevice Device
        {
            get => _device;
            set => SetProperty(ref _device, value);
        }

        protected override async Task DoPrimaryCommand()
        {
            // The modal is closed first, so the spinner and any error dialog are shown after this
            // dialog is gone.
            await CloseCommand();
            await RenameAccessoryAsync();
        }

        private async Task RenameAccessoryAsync()
        {
            var spinnerPopupStringId = new StringsIds("SpinnerWaitingACC");

            var spinnerPopup = new SpinnerPopup(NavigationService, spinnerPopupStringId);

            await ShowSpinner(spinnerPopup);
        }

        private async Task ShowSpinner(SpinnerPopup spinnerPopup)
        {
            await spinnerPopup.Show();

            // Waiting for the active screen change lets the spinner appear before the device call
            // starts.
            await _presenter.WaitForActiveScreenChange();

            if (DemoModeHelper.IsInDemoMode)
            {
                await RenameDemoAccessoryDevice();

                await spinnerPopup.Close();
                return;
            }

            // The new name is read from Editor.InnerText; a true second item in the returned tuple
            // ends the flow after the spinner closes.
            var result = await AccessoryManager.GetDevice(Device.UUID).SetDeviceName(Editor.InnerText);

            if (result.Item2)
            {
                await spinnerPopup.Close();
                return;
            }

            await spinnerPopup.Close();

            var dialog = Mvx.IoCProvider.IoCConstruct<AccessorySettingsErrorDialogViewModel>();

            await NavigationService.Navigate(dialog);

            // True means the user chose retry, and the recursive call reuses the same spinner
            // popup; false ends the flow with the spinner already closed.
            var retry = await dialog.GetLastNavigationResult();

            if (retry)
            {
                await ShowSpinner(spinnerPopup);
            }
        }

        private async Task RenameDemoAccessoryDevice()
        {
            // A demo device is built from the accessory manager and the UUID for each rename and
            // is disposed once its name is set.
            var demoDevice = new DemoAccessoryDevice(AccessoryManager, this.Device.UUID);

            await demoDevice.SetDeviceName(Editor.InnerText);

            demoDevice.Dispose();
        }

        protected override Task DoSecondaryCommand()
        {
            CloseCommand();

            return Task.CompletedTask;
        }

        private Task CloseCommand()
        {
            return _flowManager.FlowNavigationManager.CloseCurrentModalViewModelAsync();
        }
    }
}
