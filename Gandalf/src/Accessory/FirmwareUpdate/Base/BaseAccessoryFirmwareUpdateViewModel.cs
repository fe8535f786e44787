/*
 * Base for the firmware update screens. On construction, each screen registers itself as the
 * flow's current view model. It receives the accessory device as its parameter and sets a shared
 * navigation title. The right navigation bar button becomes a cancel request raised through the
 * flow events.
 */
using Gandalf.Accessory.FirmwareUpdate.Interfaces;
using Gandalf.Accessory.Settings.Page.Base;
using Gandalf.ViewModels.Base;
using MvvmCross.Navigation;
using CyveZo.App.Accessory.Device;
using System;
using System.Threading.Tasks;
using CyveZo.App.Accessory.Enums;
using Gandalf.Classes;

namespace Gandalf.Accessory.FirmwareUpdate.Base;

public abstract class BaseAccessoryFirmwareUpdateViewModel : BaseStandardViewModel<IAccessoryDevice>
{
    public IAccessoryFirmwareUpdateManager FlowManager { get; }
    
    protected BaseAccessoryFirmwareUpdateViewModel(IMvxNavigationService navigationService, IAccessoryFirmwareUpdateManager flowManager) : base(navigationService)
    {
        FlowManager = flowManager ?? throw new ArgumentNullException(nameof(flowManager));
        FlowManager.FlowNavigationManager.RegisterViewModelAsCurrent(this);
    }

    public override IAccessoryDevice Parameter { get; set; }
    public override void Prepare(IAccessoryDevice parameter)
    {
        Parameter = parameter;
    }

    public override async Task Initialize()
    {
        await base.Initialize();
        
        NavigationBarTitleLabel.Text = new StringsIds(nameof(Resources.Strings.RemoteOptimizationRFUUpdateTitle));
    }
    
    protected string GetDeviceImage()
    {
        // TV streamers get their own large image; every other accessory type gets the multi-mic
        // image.
        return Parameter.AccessoryType is AccessoryType.Tvstreamer 
            ? "accessory_tvstreamer_rfu_large" 
            : "accessory_multimic_rfu";
    }

    protected override Task DoRightNavigationBarCommand()
    {
        // Only raises the event; the firmware update manager, which subscribes to it, stops the
        // flow.
        FlowManager.FlowNavigationEvents.RaiseUserTappedCancelFirmwareUpdateNavigationBarItem();
        return Task.CompletedTask;
    }
}
