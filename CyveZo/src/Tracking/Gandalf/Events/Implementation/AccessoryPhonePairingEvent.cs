/*
 * Reports the outcome of pairing an accessory with the phone. It sends an
 * AccessoryPhonePairingResult event with the accessory type and pairing state names under Type and
 * Result.
 */
using System.Collections.Generic;
using CyveZo.App.Accessory.Enums;
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.Events;
using CyveZo.App.Tracking.Extensions;
using CyveZo.App.Tracking.Gandalf.Enums;
using CyveZo.App.Tracking.Gandalf.Extensions;
using Tracking.Gandalf.Enums;

namespace Tracking.Gandalf.Events.Implementation
{
    public class AccessoryPhonePairingEvent : ActionEvent, IAccessoryPhonePairingEvent
    {
        public AccessoryPhonePairingEvent(IEventTracker eventTracker) : base(eventTracker)
        {
        }
        
        public void AccessoryPhonePairingResult(AccessoryType type, AccessoryPairingState state)
        {

            // Same keys as the other accessory events. Only the event type distinguishes a phone
            // pairing record.
            var attributes = new Dictionary<string, string>
            {
                {"Type", type.Name()},
                {"Result", state.Name()},
            };
            
            EventTracker.Event(GandalfEventType.AccessoryPhonePairingResult,attributes);
        }
    }
}
