/*
 * Runs one accessory firmware update flow at a time. Start stores the device, builds a new flow
 * navigation manager, subscribes to the three exit events and starts navigation. Stop
 * unsubscribes, finalizes the navigation, raises DidFinalizeFlow with whether confirmation failed,
 * and clears the manager and device. Stop has to follow Start, since it uses the navigation
 * manager that Start created.
 */
using Gandalf.Accessory.FirmwareUpdate.FlowNavigationEvents;
using Gandalf.Accessory.FirmwareUpdate.Interfaces;
using MvvmCross.Navigation;
using CyveZo.App.Accessory.Managers;
using CyveZo.App.Common.Logging;
using System;
using System.Threading.Tasks;
using CyveZo.App.Accessory.Device;

namespace Gandalf.Accessory.FirmwareUpdate.Managers;

public class AccessoryFirmwareUpdateManager : IAccessoryFirmwareUpdateManager
{
    public AccessoryFirmwareUpdateFlowNavigationManager FlowNavigationManager { get; private set; }

    public IAccessoryFirmwareUpdateFlowNavigationEvents FlowNavigationEvents { get; }
    
    public IAccessoryManager AccessoryManager { get; private set; }

    public IAccessoryDevice FoundDevice { get; set; }

    private readonly IMvxNavigationService _navigationService;
    private readonly IGNPresenter _presenter;
    
    public AccessoryFirmwareUpdateManager(IMvxNavigationService navigationService, IGNPresenter presenter, 
        IAccessoryFirmwareUpdateFlowNavigationEvents flowNavigationEvents, IAccessoryManager accessoryManager)
    {
        _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
        _presenter = presenter ?? throw new ArgumentNullException(nameof(presenter));
        FlowNavigationEvents = flowNavigationEvents ?? throw new ArgumentNullException(nameof(flowNavigationEvents));
        AccessoryManager = accessoryManager ?? throw new ArgumentNullException(nameof(accessoryManager));
    }

    public async Task Start(IAccessoryDevice foundDevice)
    {
        FoundDevice = foundDevice;
        FlowNavigationManager = new AccessoryFirmwareUpdateFlowNavigationManager(_navigationService, _presenter,
            FlowNavigationEvents);
        // Subscribes before the flow starts, so a cancel tapped on the first screen already
        // reaches Stop.
        Attach();
        await StartFlow();
    }

    private void Attach()
    {
        FlowNavigationEvents.UserTappedCancelFirmwareUpdateNavigationBarItem += Stop;
        FlowNavigationEvents.UserTappedExitOnFirmwareUpdateFailed += Stop;
        FlowNavigationEvents.UserTappedCloseToInstallationCompleted += Stop;
    }

    /// <summary>
    /// Event-handler adapter; whoever raises the event does not wait for Stop to finish.
    /// </summary>
    private async void Stop(object sender, EventArgs e)
    {
        await Stop();
    }
    
    private async Task StartFlow()
    {
        FlowNavigationManager.Initialize();
        await FlowNavigationManager.StartAsync(FoundDevice);
    }

    public async Task Stop()
    {
        // Unsubscribing first means an exit event raised during finalization no longer reaches
        // Stop.
        Detach();
        await FlowNavigationManager.Finalize();
        // Raised before the manager is cleared, because FailedToConfirm is read from it.
        FlowNavigationEvents.RaiseDidFinalizeFlow(FlowNavigationManager.FailedToConfirm);
        FlowNavigationManager = null;
        FoundDevice = null;
    }

    private void Detach()
    {
        FlowNavigationEvents.UserTappedCancelFirmwareUpdateNavigationBarItem -= Stop;
        FlowNavigationEvents.UserTappedExitOnFirmwareUpdateFailed -= Stop;
        FlowNavigationEvents.UserTappedCloseToInstallationCompleted -= Stop;
    }
}
