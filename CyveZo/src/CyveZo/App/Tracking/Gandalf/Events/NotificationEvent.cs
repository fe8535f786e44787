/*
 * Sends a NotificationOpened event holding the notification's type, its source and the user's
 * decision, each stored exactly as passed.
 */
using System.Collections.Generic;
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.Events;
using CyveZo.App.Tracking.Extensions;
using CyveZo.App.Tracking.Gandalf.Enums;
using CyveZo.App.Tracking.Gandalf.Extensions;

namespace CyveZo.App.Tracking.Gandalf.Events
{
    public class NotificationEvent : ActionEvent, INotificationEvent
    {
        public NotificationEvent(IEventTracker eventTracker) : base(eventTracker)
        {
        }

        public void NotificationOpened(string type, string source, string decision)
        {
            // Null arguments remain null values under their keys.
            var attributes = new Dictionary<string, string>
            {
                { "Type", type },
                { "Source", source },
                { "Decision", decision }
            };

            EventTracker.Event(GandalfEventType.NotificationOpened, attributes);
        }
    }
}
