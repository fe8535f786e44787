/*
 * Records a finished cloud registration as one Instruments event holding both instrument IDs and
 * the setup type.
 */
using CyveZo.App.Tracking.Events;
using CyveZo.App.Tracking.Gandalf.Enums;
using CyveZo.App.Tracking.Gandalf.Extensions;
using System.Collections.Generic;
using Tracking.Gandalf.Enums;

namespace CyveZo.App.Tracking.Gandalf.Events
{
    public class InstrumentsEvent : ActionEvent, IInstrumentsEvent
    {
        public InstrumentsEvent(IEventTracker eventTracker) : base(eventTracker)
        {
        }

        public void CloudRegistrationDone(string leftHiid, string rightHiid, HearingInstrumentSetupType setupType)
        {
            // SetupType uses the enum's ToString(), which yields the member name, or the number
            // when the value has no named member.
            var eventData = new Dictionary<string, string>
            {
                {"LeftHIID", leftHiid},
                {"RightHIID", rightHiid},
                {"SetupType", setupType.ToString()},
            };

            EventTracker.Event(GandalfEventType.Instruments, eventData);
        }
    }
}
