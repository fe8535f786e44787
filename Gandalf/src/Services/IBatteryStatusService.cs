/*
 * Contract exposing the battery's MAUI BatteryState, its remaining charge in percent, and a
 * BatteryChanged event.
 */
using System;
using Microsoft.Maui.Devices;

namespace Gandalf.Services
{
    public interface IBatteryStatusService
    {
        event EventHandler BatteryChanged;
        BatteryState Status { get; }
        int RemainingChargePercent { get; }
    }
}
