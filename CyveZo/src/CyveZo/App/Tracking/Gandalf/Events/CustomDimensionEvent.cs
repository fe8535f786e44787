/*
 * Records a user dimension change as a DimensionChanged event. The key is the dimension's name,
 * and the value is either an enum name or a number in text form.
 */
using CyveZo.App.Tracking.Events;
using CyveZo.App.Tracking.Extensions;
using CyveZo.App.Tracking.Gandalf.Enums;
using CyveZo.App.Tracking.Gandalf.Extensions;

namespace CyveZo.App.Tracking.Gandalf.Events
{
    public class CustomDimensionEvent : ActionEvent, ICustomDimensionEvent
    {
        public CustomDimensionEvent(IEventTracker eventTracker) : base(eventTracker) { }

        public void SetCustomDimension(CustomDimension val, UserDimension dimension)
        {
            EventTracker.Event(GandalfEventType.DimensionChanged,dimension.Name(),val.Name());
        }

        /// <summary>
        /// Sends the same event as the enum overload and differs only in the value text, e.g. 3 is
        /// sent as "3".
        /// </summary>
        public void SetCustomDimension(int val, UserDimension dimension)
        {
            EventTracker.Event(GandalfEventType.DimensionChanged, dimension.Name(), val.ToString());
        }
    }
}
