// Stand-in for Microsoft.Maui Essentials: Microsoft.Maui.Devices.Battery, keeping the charge the host reports (full, on mains power, until told otherwise).
using System;

namespace Microsoft.Maui.Devices
{
    public enum BatteryState
    {
        Unknown = 0,
        Charging = 1,
        Discharging = 2,
        Full = 3,
        NotCharging = 4,
        NotPresent = 5,
    }

    public enum BatteryPowerSource
    {
        Unknown = 0,
        Battery = 1,
        AC = 2,
        Usb = 3,
        Wireless = 4,
    }

    public class BatteryInfoChangedEventArgs : EventArgs
    {
        public BatteryInfoChangedEventArgs(double level, BatteryState state, BatteryPowerSource source)
        {
            ChargeLevel = level;
            State = state;
            PowerSource = source;
        }

        public double ChargeLevel { get; }
        public BatteryState State { get; }
        public BatteryPowerSource PowerSource { get; }
    }

    public interface IBattery
    {
        /// <summary>0.0 to 1.0; -1 when not known.</summary>
        double ChargeLevel { get; }
        BatteryState State { get; }
        BatteryPowerSource PowerSource { get; }
        event EventHandler<BatteryInfoChangedEventArgs> BatteryInfoChanged;
    }

    public static class Battery
    {
        static readonly DeviceBattery battery = new DeviceBattery();

        public static IBattery Default => battery;

        public static double ChargeLevel => battery.ChargeLevel;
        public static BatteryState State => battery.State;
        public static BatteryPowerSource PowerSource => battery.PowerSource;

        public static event EventHandler<BatteryInfoChangedEventArgs> BatteryInfoChanged
        {
            add => battery.BatteryInfoChanged += value;
            remove => battery.BatteryInfoChanged -= value;
        }

        /// <summary>Host/test: the phone's battery changes; subscribers hear of it when anything differs.</summary>
        public static void Report(double chargeLevel, BatteryState state, BatteryPowerSource powerSource)
            => battery.Report(chargeLevel, state, powerSource);

        sealed class DeviceBattery : IBattery
        {
            /// <summary>
            /// Starts full on mains power and changes only through Report, unlike MAUI, which reads
            /// Android's battery state.
            /// </summary>
            public double ChargeLevel { get; private set; } = 1.0;
            public BatteryState State { get; private set; } = BatteryState.Full;
            public BatteryPowerSource PowerSource { get; private set; } = BatteryPowerSource.AC;
            public event EventHandler<BatteryInfoChangedEventArgs> BatteryInfoChanged;

            public void Report(double chargeLevel, BatteryState state, BatteryPowerSource powerSource)
            {
                if (chargeLevel == ChargeLevel && state == State && powerSource == PowerSource)
                    return;
                ChargeLevel = chargeLevel;
                State = state;
                PowerSource = powerSource;
                BatteryInfoChanged?.Invoke(null, new BatteryInfoChangedEventArgs(chargeLevel, state, powerSource));
            }
        }
    }
}
