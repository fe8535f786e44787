/*
 * Builds the accessory scan manager on demand. It resolves the BLE and accessory managers from the
 * Singleton registry, constructs an AccessoryScanManager from them, and returns it wrapped in the
 * guard proxy together with the hearing model, so callers receive the rate-limited wrapper instead
 * of the bare manager.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CyveZo.App.BLE;
using CyveZo.App.Accessory.Managers;
using CyveZo.App.Accessory.Scanning;
using CyveZo.App.Common;
using CyveZo.App.Model;

namespace Gandalf.Managers.ScanManager;

public class AccessoryScanManagerGuardProxyFactory : IManagerFactory
{
    public async Task<object> CreateInstance()
    {
        var bleManager = await Singleton.Get<IBLEManager>();
        var accessoryManager = await Singleton.Get<IAccessoryManager>();
        var manager = new AccessoryScanManager(bleManager, accessoryManager);

        var hearingModel = await Singleton.Get<IHearingModel>();
        // The proxy is already built, so Task.FromResult only wraps it, and the await unwraps it
        // again straight away.
        return await Task.FromResult<object>(new AccessoryScanManagerGuardProxy(manager, hearingModel));
    }

    public List<Type> Dependencies => new() { typeof(IBLEManager), typeof(IHearingModel), typeof(IAccessoryScanManager) };

    public ManagerInitializationMode InitializationMode
    {
        get
        {
            return ManagerInitializationMode.Code;
        }
    }
}
