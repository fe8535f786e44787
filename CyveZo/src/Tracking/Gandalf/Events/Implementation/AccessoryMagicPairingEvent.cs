/*
 * Reports the outcome of magic pairing with an accessory. It sends an AccessoryMagicPairingResult
 * event whose Type and Result are the Name() of the accessory type and of the pairing state.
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
    public class AccessoryMagicPairingEvent : ActionEvent, IAccessoryMagicPairing
    {
        public AccessoryMagicPairingEvent(IEventTracker eventTracker) : base(eventTracker)
        {
        }
        
        public void AccessoryMagicPairingResult(AccessoryType type, AccessoryPairingState state)
        {
            // Same keys as the other accessory events. Only the event type distinguishes a magic
            // pairing record.
            var attributes= new Dictionary<string, string>
            {
                { "Type",  type.Name()},
                { "Result",  state.Name()},
            };
            
            EventTracker.Event(GandalfEventType.AccessoryMagicPairingResult, attributes);
        }
    }
} 
