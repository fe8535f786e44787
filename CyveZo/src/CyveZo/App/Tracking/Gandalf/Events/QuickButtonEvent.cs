/*
 * Records a quick button press as a QuickButtonSelected event with the program index, the
 * environment, a shortened button id and the action text.
 */
using System.Collections.Generic;
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.Events;
using CyveZo.App.Tracking.Extensions;
using CyveZo.App.Tracking.Gandalf.Enums;
using CyveZo.App.Tracking.Gandalf.Extensions;

namespace CyveZo.App.Tracking.Gandalf.Events
{
    public class QuickButtonEvent : ActionEvent, IQuickButtonEvent
    {
        public QuickButtonEvent(IEventTracker eventTracker) : base(eventTracker)
        {
        }

        public void Selected(int environment, int index, string buttonId, string attrib, string sourceDimension = "SmartPhone")
        {
            // TrimStart with a char array removes any leading run of the letters S, m, a, r, t, B,
            // u, o and n, not the exact SmartButton prefix. SmartButton3 becomes 3, and
            // SmartButtonS2 becomes 2. A null buttonId throws NullReferenceException.
            var attributes = new Dictionary<string, string>
            {
                { "ProgramIndex", index.ToString() },
                { "Environment", environment.ToString()},
                { "Button ID", buttonId.TrimStart("SmartButton".ToCharArray()) },
                { "Action", attrib }
            };

            EventTracker.Event(GandalfEventType.QuickButtonSelected, attributes);
        }
    }
}
