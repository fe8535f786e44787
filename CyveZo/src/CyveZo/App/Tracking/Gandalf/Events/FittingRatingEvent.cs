/*
 * Sends one FittingRating event with the source, satisfaction level and answer, each passed
 * through as a string.
 */
using CyveZo.App.Tracking.Events;
using CyveZo.App.Tracking.Extensions;
using CyveZo.App.Tracking.Gandalf.Extensions;
using CyveZo.App.Tracking.Gandalf.Enums;
using System.Collections.Generic;

namespace CyveZo.App.Tracking.Gandalf.Events
{
    public class FittingRatingEvent : ActionEvent, IFittingRatingEvent
    {
        public FittingRatingEvent(IEventTracker eventTracker) : base(eventTracker)
        {
        }

        public void FittingRatingSucceded(string source, string satisfactionLevel, string answer)
        {
            // Arguments are stored as given with no checks, so a null or empty answer reaches the
            // tracker unchanged.
            var eventData = new Dictionary<string, string>
            {
                {"Source", source },
                {"SatisfactionLevel", satisfactionLevel},
                {"Answer", answer },
            };

            EventTracker.Event(GandalfEventType.FittingRating,eventData);
        }
    }
}
