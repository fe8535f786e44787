/*
 * Logs which view the user moved to. The int overload maps a tab position to a ViewType and
 * forwards to the ViewType overload. That overload sends a NavigatedTo event whose name is the
 * event type's Name() and whose value is the view's Name().
 */
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.Events;
using CyveZo.App.Tracking.Extensions;
using CyveZo.App.Tracking.Gandalf.Enums;
using CyveZo.App.Tracking.Gandalf.Extensions;

namespace CyveZo.App.Tracking.Gandalf.Events
{
    public class NavigationEvent : ActionEvent, INavigationEvent
    {
        public NavigationEvent(IEventTracker eventTracker) : base(eventTracker)
        {
        }

        public void NavigatedTo(int index)
        {
            ViewType type;

            // Positions 0 to 3 map to Home, Connectivity, MyMenu and MoreMenu. Any other value,
            // negative or larger, is logged as Unknown instead of throwing, so index 7 records
            // Unknown.
            switch (index)
            {
                case 0:
                    type = ViewType.Home;
                    break;
                case 1:
                    type = ViewType.Connectivity;
                    break;
                case 2:
                    type = ViewType.MyMenu;
                    break;
               case 3:
                    type = ViewType.MoreMenu;
                    break;
                default:
                    type = ViewType.Unknown;
                    break;
            }

            NavigatedTo(type);
        }

        public void NavigatedTo(ViewType type)
        {
            EventTracker.Event(GandalfEventType.NavigatedTo, GandalfEventType.NavigatedTo.Name(), type.Name());
        }
    }
}
