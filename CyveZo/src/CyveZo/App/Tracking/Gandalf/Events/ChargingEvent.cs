/*
 * Reports a change in a hearing aid battery's charging state as a single ChargingStatusChanged
 * event. The ear side, level and status are packed into string pairs and handed to the tracker
 * inherited from ActionEvent.
 */
using CyveZo.App.Tracking.Events;
using System.Collections.Generic;
using CyveZo.App.Tracking.Gandalf.Extensions;
using CyveZo.App.Tracking.Gandalf.Enums;
using CyveZo.App.Tracking.Extensions;

namespace CyveZo.App.Tracking.Gandalf.Events
{
    public class ChargingEvent : ActionEvent, IChargingEvent
    {
        public ChargingEvent(IEventTracker eventTracker) : base(eventTracker)
        {
        }

        public void BatteryChargingChanged(Side side, int level, ChargingStatus chargingStatus)
        {
            // The level goes out as bare digits, e.g. 80 becomes "80", and the percent sign
            // appears only in the key.
            var chargingBatteryData = new Dictionary<string, string>(){
                {"Ear", side.Name()},
                {"BatteryLevel(%)", level.ToString()},
                {"Status", chargingStatus.Name()}
        };
            EventTracker.Event(GandalfEventType.ChargingStatusChanged,chargingBatteryData);
        }
    }
}
