/*
 * Reports the mix-in state of a program as one MixinStatusChanged event. It carries the program
 * and environment IDs and a label chosen from two flags.
 */
using CyveZo.App.Tracking.Events;
using CyveZo.App.Tracking.Gandalf.Extensions;
using CyveZo.App.Tracking.Gandalf.Enums;
using System.Collections.Generic;

namespace CyveZo.App.Tracking.Gandalf.Events
{
    public class MixInEvent : ActionEvent, IMixInEvent
    {
        public MixInEvent(IEventTracker eventTracker) : base(eventTracker)
        {
        }

        public void StatusChanged(uint environment, uint programID, bool inCall, bool mixInActive)
        {
            // The programID argument is sent under ProgramIndex, and environment is sent under
            // EnvironmentID.
            var eventData = new Dictionary<string, string>
                    {
                        {"ProgramIndex", programID.ToString()},
                        {"EnvironmentID", environment.ToString()},
                        {"MixIn", GetMixinTrackingText(inCall,mixInActive)}
                    };
            EventTracker.Event(GandalfEventType.MixinStatusChanged, eventData);
        }

        /// <summary>
        /// mixInActive decides first: when it is false the result is "No Mixin" whatever inCall is.
        /// When it is true, inCall gives "Phone" and its absence gives "Media", e.g. (true, true)
        /// returns Phone and (true, false) returns No Mixin.
        /// </summary>
        private string GetMixinTrackingText(bool inCall, bool mixInActive)
        {
            if (mixInActive)
            {
                if (!inCall)
                {
                    return "Media";
                }
                else
                {
                    return "Phone";
                }
            }
            else
            {
                return "No Mixin";
            }
        }
    }
}
