/*
 * Drives a firmware update for one accessory device through asynchronous Start and Stop. It also
 * exposes the flow navigation manager, its events, the accessory manager and a settable
 * FoundDevice.
 */
using System.Threading.Tasks;
using CyveZo.App.Accessory.Device;
using CyveZo.App.Accessory.Managers;
using Gandalf.Accessory.FirmwareUpdate.Managers;

namespace Gandalf.Accessory.FirmwareUpdate.Interfaces
{
    public interface IAccessoryFirmwareUpdateManager
    {
        AccessoryFirmwareUpdateFlowNavigationManager FlowNavigationManager { get; }
        IAccessoryFirmwareUpdateFlowNavigationEvents FlowNavigationEvents { get; }

        IAccessoryManager AccessoryManager { get; }

        IAccessoryDevice FoundDevice { set; get; }

        Task Start(IAccessoryDevice accessoryDevice);

        Task Stop();
    }
}
