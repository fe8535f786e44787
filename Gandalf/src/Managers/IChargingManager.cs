/*
 * Exposes per-side battery levels and charging state, combined any and all charging flags, a
 * support flag, a home disable state and a change event.
 */
using System;
using Gandalf.ViewModels;

namespace Gandalf.Managers;

    public interface IChargingManager
    {
        HomeDisableStateEnum GetChargingHomeDisableState();
        /// <summary>
        /// Values follow BatteryLevel, from NotUsed (-1) through Full (10).
        /// </summary>
        BatteryLevel LeftBatteryLevel { get; }
        BatteryLevel RightBatteryLevel { get; }
        
        bool AnyCharging { get; }

        bool AllCharging { get; }

        bool BatteryChargingSupported { get; }

        bool RightSideIsCharging { get; }

        bool LeftSideIsCharging { get; }

        bool BootFromCharging { get; set; }

        event EventHandler UpdateChargingStatusChanged;
    }
