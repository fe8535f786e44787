/*
 * Profile properties that IUserProfileEvent.SetUserProfile records text values for.
 */
namespace CyveZo.App.Tracking.Gandalf.Events;

public enum UserProfile
{
	Hearing_Aid_Connected,
	Firmware_Version,
	Number_Of_Favorites,
	Number_Of_TSG_Enabled_Programs,
	ConnectedNotCharging
}
