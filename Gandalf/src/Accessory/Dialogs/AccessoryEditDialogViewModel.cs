/*
 * Menu dialog for an accessory with three vertically stacked buttons. Rename opens the rename
 * dialog and remove opens the delete dialog, both through the settings flow with this dialog's
 * flow parameter; cancel closes the current modal. Rename is disabled when the parameter says
 * renaming is not allowed.
 */
using Gandalf.Accessory.Base;
using Gandalf.Accessory.Demo;
using Gandalf.Accessory.Settings.Interfaces;
using Gandalf.Accessory.Settings.Page.Base;
using Gandalf.Classes;
using Gandalf.Managers.FlowNavigationManager;
using MvvmCross.Navigation;
using CyveZo.App.Accessory.Device;
using CyveZo.App.Accessory.Managers;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;
using CyveZo.App.Model.Helpers;
using System;
using System.Threading.Tasks;

namespace Gandalf.Accessory.Dialogs;

public class AccessoryEditDialogViewModel : BaseAccessoryDialogViewModel<AccessorySettingsFlowParameter>
{
    private readonly IAccessorySettingsManager _flowManager;
    private IAccessoryDevice _device;

    public AccessoryEditDialogViewModel(IMvxNavigationService navigationService, IAccessorySettingsManager flowManager) 
            : base(navigationService)
    {
        _flowManager = flowManager ?? throw new ArgumentNullException(nameof(flowManager));
        _flowManager.FlowNavigationManager.RegisterModalViewModelAsCurrent(this);
    }
    
    public override async Task Initialize()
    {
        await base.Initialize();
        Title.Text = new StringsIds(nameof(Resources.Strings.ACCPopupEditHeader));
        Message.Text = new StringsIds(nameof(Resources.Strings.ACCPopupEditBody));
        PrimaryAction.Label.Text = new StringsIds(nameof(Resources.Strings.EditProgramLabelRename));
        SecondaryActionVisible = true;
        SecondaryAction.Label.Text = new StringsIds(nameof(Resources.Strings.ACCButtonRemoveACC));
        TertiaryActionVisible = true;
        TertiaryAction.Label.Text = new StringsIds(nameof(Resources.Strings.CompatibilityButtonCancel));
        VerticalButtonAlignment = true;
        // Reads Parameter, which Prepare sets, so Prepare has to run before Initialize.
        IsPrimaryButtonDisabled = !Parameter.IsRenameEnabled;
    }
    
    public override void Prepare(AccessorySettingsFlowParameter parameter)
    {
        base.Prepare();
        Device = parameter.Device;
        // Keeps the whole parameter so both follow-up dialogs receive the same device and rename
        // setting.
        Parameter = parameter;
    }

    public IAccessoryDevice Device
    {
        get => _device;
        set => SetProperty(ref _device, value);
    }
    
    public override float CustomBottomMargin => 20;

    protected override Task DoPrimaryCommand()
    {
        // The rename dialog receives this dialog's parameter unchanged.
        return _flowManager.FlowNavigationManager.NavigateAsync(
            new FlowNavigationParameters<AccessorySettingsFlowParameter>(typeof(AccessoryRenameDialogViewModel), false, Parameter), true);
    }

    protected override Task DoSecondaryCommand()
    {
        // The delete dialog takes the device from the same parameter in its own Prepare.
        return _flowManager.FlowNavigationManager.NavigateAsync(
            new FlowNavigationParameters<AccessorySettingsFlowParameter>(typeof(AccessoryDeleteDialogViewModel), false, Parameter), true);
    }

    protected override Task DoTertiaryCommand()
    {
        return _flowManager.FlowNavigationManager.CloseCurrentModalViewModelAsync();
    }
}
