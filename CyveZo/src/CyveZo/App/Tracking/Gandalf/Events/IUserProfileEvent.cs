/*
 * Contract for recording a text value against a UserProfile property.
 */
using CyveZo.App.Tracking.Events;

namespace CyveZo.App.Tracking.Gandalf.Events;

public interface IUserProfileEvent : ITrackingEvent
{
	void SetUserProfile(string val, UserProfile userProfile);
}
