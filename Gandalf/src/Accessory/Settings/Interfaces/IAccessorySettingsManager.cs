/*
 * Entry point for one accessory settings run, mirroring the pairing manager but keyed on an
 * AccessorySettingsFlowParameter instead of a device.
 */
using System.Threading.Tasks;

using Gandalf.Accessory.Settings.Managers;
using Gandalf.Accessory.Settings.Page.Base;

using CyveZo.App.Accessory.Managers;

namespace Gandalf.Accessory.Settings.Interfaces;


public interface IAccessorySettingsManager
{
    AccessorySettingsFlowNavigationManager FlowNavigationManager { get; }

    IAccessorySettingsFlowNavigationEvents FlowNavigationEvents { get; }

    IAccessoryManager AccessoryManager { get; }

    AccessorySettingsFlowParameter FoundDevice { get; set; }

    /// <summary>
    /// Unlike the pairing manager, the parameter here has no default and Stop returns no result.
    /// </summary>
    Task Start(AccessorySettingsFlowParameter accessoryDevice);
    Task Stop();
}
