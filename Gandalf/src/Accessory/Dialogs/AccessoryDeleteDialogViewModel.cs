/*
 * Confirmation dialog for removing an accessory. Outside demo mode, confirming closes the dialog,
 * asks the hearing instruments to drop the bonded streamer, and logs the outcome keyed by the
 * accessory's serial number. It then deletes the device from the app whatever that outcome was. In
 * demo mode the device is instead removed from the demo stream sources and deleted with the second
 * DeleteDevice argument set to true. Cancelling only closes the dialog.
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

public class AccessoryDeleteDialogViewModel : BaseAccessoryDialogViewModel<AccessorySettingsFlowParameter>
{
    private readonly IAccessoryManager _accessoryManager;
    private readonly IDemoAccessoryManager _demoAccessoryManager;
    private readonly IAccessorySettingsManager _flowManager;
    private IAccessoryDevice _device;
    private readonly IHearingModel _hearingModel;
    private static readonly ILogger logger = LogProvider.LogManager.GetLogger<HearingSystem>();

    public AccessoryDeleteDialogViewModel(IHearingModel hearingModel, IMvxNavigationService navigationService, IAccessoryManager accessoryManager, 
        IDemoAccessoryManager demoAccessoryManager, IAccessorySettingsManager flowManager) : base(navigationService)
    {
        _hearingModel = hearingModel ?? throw new ArgumentNullException(nameof(hearingModel));
        _accessoryManager = accessoryManager ?? throw new ArgumentNullException(nameof(accessoryManager));
        _demoAccessoryManager = demoAccessoryManager ?? throw new ArgumentNullException(nameof(demoAccessoryManager));
        _flowManager = flowManager ?? throw new ArgumentNullException(nameof(flowManager));
        // Registers as the current modal so that CloseCommand closes this dialog.
        _flowManager.FlowNavigationManager.RegisterModalViewModelAsCurrent(this);
    }

    public override async Task Initialize()
    {
        await base.Initialize();
        Title.Text = new StringsIds(nameof(Resources.Strings.ACCPopupDeleteHeader));
        Message.Text = new StringsIds(nameof(Resources.Strings.ACCPopupDeleteBody));
        PrimaryAction.Label.Text = new StringsIds(nameof(Resources.Strings.ACCPopupDeleteAction));
        SecondaryActionVisible = true;
        SecondaryAction.Label.Text = new StringsIds(nameof(Resources.Strings.CompatibilityButtonCancel));
    }
    
    public override void Prepare(AccessorySettingsFlowParameter parameter)
    {
        base.Prepare();
        // Prepare supplies the device the primary command acts on, so it has to run before that
        // command.
        Device = parameter.Device;
    }
    
    public IAccessoryDevice Device
    {
        get => _device;
        set => SetProperty(ref _device, value);
    }
    
    public override float CustomBottomMargin => 20;
    
    protected override async Task DoPrimaryCommand()
    {
        CloseCommand();

        if (DemoModeHelper.IsInDemoMode)
        {
            RemoveDemoAccessoryDevice();
            return;
        }

        // The bond removal result only chooses between the warning and info log; the app-side
        // delete below runs either way.
        var bondingRemovedSuccess = await MagicPairingHelper.RemoveBondedStreamerOnHearingInstruments(_hearingModel, Device);

        // Text that identifies the accessory in the logs. It is the serial bytes as
        // hyphen-separated hex pairs from BitConverter.ToString (bytes 0x1A, 0x2B give "1A-2B"),
        // or a warning text when the advertisement package or its serial number is null.
        var success = "";
        if (_device.AdvertisementPackage == null)
        {
            success = "!WARNING DEVICE HAS NULL AdvertismentPackage - THUS COULD NOT RETRIEVE SERIAL NUMBER!";
        }
        else if (_device.AdvertisementPackage.Serialnumber == null)
        {
            success = $"!WARNING ACCESSORY DEVICE WITH TYPE {_device.AccessoryType} HAS NULL SerialNumber!";
        }
        else
        {
            success = BitConverter.ToString(Device.AdvertisementPackage.Serialnumber);
        }

        if (!bondingRemovedSuccess)
        {
            logger.Warn("Remove Accessory: Failed to remove accessory with serial number {0} from the HIs", success);
        }
        else
        {
            logger.Info("Remove Accessory: Successfully removed accessory with serial number {0} from the HIs", success);
        }

        // Deletes with the flag false, while the demo path passes true.
        _accessoryManager.DeleteDevice(Device.UUID, false);
        logger.Info("Remove Accessory: Accessory with serial number {0} removed from the APP", success);
    }

    private void RemoveDemoAccessoryDevice()
    {
        _demoAccessoryManager.RemoveHiStreamSource(Device);
        _accessoryManager.DeleteDevice(Device.UUID, true);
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
