/*
 * Sends a UserProfileChanged event recording the supplied value and the name of the selected
 * UserProfile.
 */
using System.Collections.Generic;
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.Events;
using CyveZo.App.Tracking.Extensions;
using CyveZo.App.Tracking.Gandalf.Enums;
using CyveZo.App.Tracking.Gandalf.Extensions;

namespace CyveZo.App.Tracking.Gandalf.Events
{
    public class UserProfileEvent : ActionEvent, IUserProfileEvent
    {
        public UserProfileEvent(IEventTracker eventTracker) : base(eventTracker)
        {
        }
        
        public  void SetUserProfile(string val, UserProfile userProfile)
        {
            // val is stored under the UserProfileChanged key, and the enum's Name() under
            // UserProfile.
            var attributes = new Dictionary<string, string>{ {"UserProfileChanged", val}, {"UserProfile", userProfile.Name()} };
            
            EventTracker.Event(GandalfEventType.UserProfileChanged, attributes);
        }
    }
}
