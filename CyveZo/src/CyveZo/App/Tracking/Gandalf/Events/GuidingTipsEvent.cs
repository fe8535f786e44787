/*
 * Reports onboarding and guiding-tip activity. Onboarding goes out as a single Onboarding pair,
 * and tips go out as a two-entry GuidingTips dictionary.
 */
using CyveZo.App.Tracking.Events;
using CyveZo.App.Tracking.Extensions;
using CyveZo.App.Tracking.Gandalf.Extensions;
using System.Collections.Generic;
using CyveZo.App.Tracking.Gandalf.Enums;

namespace CyveZo.App.Tracking.Gandalf.Events
{
    public class GuidingTipsEvent : ActionEvent, IGuidingTipsEvent
    {
        public GuidingTipsEvent(IEventTracker eventTracker) : base(eventTracker)
        {
        }

        public void ReceiveOnBoarding(bool status)
        {
            // The flag is turned into text by TrackYesNo rather than bool.ToString(), so its value
            // format differs from events that send True or False.
            EventTracker.Event(GandalfEventType.Onboarding,"Onboarding",status.TrackYesNo());
        }

        public void GuidingTips(string source, string status)
        {
            var eventData = new Dictionary<string, string>
            {
                {"Source", source },
                {"Status", status}
            };

            EventTracker.Event(GandalfEventType.GuidingTips,eventData);
        }
    }
}
