/*
 * Reports the outcome of an accessory firmware update. It sends an AccessoryFirmwareUpdate event
 * whose Type is the accessory type's Name() and whose Result is the Name() of the
 * AccessoryPairingState passed in.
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
    public class AccessoryFirmwareUpdateEvent : ActionEvent, IAccessoryFirmwareUpdateEvent
    {
        public AccessoryFirmwareUpdateEvent(IEventTracker eventTracker) : base(eventTracker)
        {
        }
        
        public void AccessoryFirmwareUpdateResult(AccessoryType type, AccessoryPairingState state)
        {
            // The result reuses AccessoryPairingState, the enum used by the pairing events, so its
            // values are the pairing state names.
            var attributes= new Dictionary<string, string>
            {
                { "Type",  type.Name()},
                { "Result",  state.Name()},
            };
            
            EventTracker.Event(GandalfEventType.AccessoryFirmwareUpdate, attributes);
        }
    }
} 
