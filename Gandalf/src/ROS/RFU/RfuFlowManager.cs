/*
 * Holds RfuFlow states keyed by Guid, seeded at construction from the flows already in the RFU
 * cache. It also reports the worst firmware update mode among the paired instruments. Modes are
 * mapped to a private enum, ordered NotFound < FoundInDfuMode < FoundInNormalMode, so a plain
 * less-than comparison finds the worst; the result is mapped back to FirmwareUpdateManagerHIMode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.ROS.Common;
using Gandalf.ROS.Common.HearingInstrument;
using MvvmCross.Navigation;
using CyveZo.App.Common.Logging;
using CyveZo.App.HI;
using CyveZo.App.Model;
using CyveZo.App.Model.FirmwareUpdate;
using MvvmCross;

namespace Gandalf.ROS.RFU;

public class RfuFlowManager : NavigationStateManager<Guid, RfuFlow>
{
    private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<RfuFlowManager>();
    private readonly IMvxNavigationService _navigationService;


    public RfuFlowManager()
    {
        _navigationService = Mvx.IoCProvider.Resolve<IMvxNavigationService>();
        // With no cached items, the manager starts empty; otherwise each cached flow is added
        // under its own Id.
        if (ROSCacheHelper.RfuCache.Items != null)
            AddRange(ROSCacheHelper.RfuCache.Items.Select(x => new KeyValuePair<Guid, RfuFlow>(x.Id, x)));
    }

    /// <summary>
    /// Declaration order gives the values 0, 1 and 2, and the comparison depends on it. Reordering
    /// these members changes which mode counts as worse.
    /// </summary>
    private enum OrderedHiMode
    {
        NotFound,
        FoundInDfuMode,
        FoundInNormalMode,
    }

    
    /// <summary>
    /// Gets the worst mode found in for the paired HIs in the right order.
    /// Stops as soon as FirmwareUpdateManagerHIMode.NotFound is found
    /// </summary>
    /// <returns>The worst found HI mode (searching in the right order)</returns>
    public async Task<FirmwareUpdateManagerHIMode> GetWorstHiModeForPairedHearingInstruments()
    {
        IFirmwareUpdateManager fwMgr = Mvx.IoCProvider.GetSingleton<IFirmwareUpdateManager>();
        IHearingModel hearingModel = Mvx.IoCProvider.GetSingleton<IHearingModel>();
        
        // NotFound is the 'lowest' allowed mode in this comparison
        var worst = OrderedHiMode.FoundInNormalMode;
        
        // ToArray takes a snapshot of the paired instruments before the awaits inside the loop.
        // With none paired, the result is NormalMode.
        foreach (var hi in hearingModel.LiveHearingSystem.GetPairedHearingInstruments().ToArray())
        {
            OrderedHiMode mode;
            FirmwareUpdateManagerHIMode hIMode = await fwMgr.GetFirmwareUpdateHIModeAsync(hi.Info.HIID, true);
            mode = AsOrderedHiMode(hIMode);

            // Example: left in NormalMode and right in DfuMode gives DfuMode; any NotFound returns
            // right away without querying the remaining instruments.
            if (mode == OrderedHiMode.NotFound) // NotFound is not possible to recover from
            {
                return AsUnorderedHiMode(mode);
            }
            if (mode < worst)
            {
                worst = mode;
            }
        }
        return AsUnorderedHiMode(worst);
    }
    
    private OrderedHiMode AsOrderedHiMode(FirmwareUpdateManagerHIMode original)
    {
        switch (original)
        {
            case FirmwareUpdateManagerHIMode.NotFound:
                return OrderedHiMode.NotFound;
            case FirmwareUpdateManagerHIMode.DfuMode:
                return OrderedHiMode.FoundInDfuMode;
            case FirmwareUpdateManagerHIMode.NormalMode:
                return OrderedHiMode.FoundInNormalMode;
            default:
                // An unmapped value throws, which faults the task returned by
                // GetWorstHiModeForPairedHearingInstruments.
                throw new ArgumentOutOfRangeException();
        }
    }

    private FirmwareUpdateManagerHIMode AsUnorderedHiMode(OrderedHiMode original)
    {
        switch (original)
        {
            case OrderedHiMode.NotFound:
                return FirmwareUpdateManagerHIMode.NotFound;
            case OrderedHiMode.FoundInDfuMode:
                return FirmwareUpdateManagerHIMode.DfuMode;
            case OrderedHiMode.FoundInNormalMode:
                return FirmwareUpdateManagerHIMode.NormalMode;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
}
