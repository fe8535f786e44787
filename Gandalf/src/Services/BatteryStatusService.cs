/*
 * Wraps the MAUI Battery API: it exposes the battery state and the charge as an integer percent,
 * and re-raises BatteryInfoChanged as its own BatteryChanged event. The subscription is made in
 * the constructor and removed in the finalizer.
 */
using System;
using Microsoft.Maui.Devices;

namespace Gandalf.Services
{
    public class BatteryStatusService : IBatteryStatusService
    {
        public event EventHandler BatteryChanged;

        public BatteryStatusService()
        {
            SubscribeToEvents();
        }

        ~BatteryStatusService()
        {
            UnsubscribeFromEvents();
        }

        public BatteryState Status
        {
            get { return Battery.State; }
        }

        /// <summary>
        /// Return the percentage (integer) for the remaining charge.  If unavailable, returns 0
        /// </summary>
        public int RemainingChargePercent
        {
            get
            {
                // A charge level of -1 is treated as unknown and reported as 0.
                if (Math.Abs(Battery.ChargeLevel - (-1)) < Double.Epsilon) //Don't use x == y for floating-point numbers!!!
                {
                    //Unknown charge level
                    return 0;
                }
                // The cast truncates, so a level of 0.876 becomes 87.
                return (int)(Battery.ChargeLevel * 100d);
            }
        }

        private void SubscribeToEvents()
        {
            Battery.BatteryInfoChanged += BatteryOnBatteryInfoChanged;
        }

        private void BatteryOnBatteryInfoChanged(object sender, BatteryInfoChangedEventArgs e)
        {
            // Event args are null, so handlers must read Status or RemainingChargePercent again to
            // get the new values.
            BatteryChanged?.Invoke(this, null);
        }

        private void UnsubscribeFromEvents()
        {
            Battery.BatteryInfoChanged -= BatteryOnBatteryInfoChanged;
        }
    }
}
