/*
 * Entry point for one accessory pairing run. It exposes the navigation manager, the shared event
 * object, the accessory manager and an error reporter, and keeps the device found during the run.
 */
using System.Threading.Tasks;

using Gandalf.Accessory.Pairing.Managers;

using CyveZo.App.Accessory.Device;
using CyveZo.App.Accessory.Managers;

namespace Gandalf.Accessory.Pairing.Interfaces;


public interface IAccessoryPairingManager
{
    AccessoryPairingFlowNavigationManager FlowNavigationManager { get; }

    IAccessoryPairingFlowNavigationEvents FlowNavigationEvents { get; }

    IAccessoryManager AccessoryManager { get; }

    IAccessoryPairingFlowErrorReporter ErrorReporter { get; }

    IAccessoryDevice FoundDevice { get; set; }

    /// <summary>
    /// The device argument may be left out, in which case null is passed.
    /// </summary>
    Task Start(IAccessoryDevice accessoryDevice = null);

    Task<bool> Stop();
}
