/*
 * Contract for per-side volume changes with old and new values, and for turning split volume on or
 * off. programID is an int here, environment is a uint, and source defaults to "SmartPhone".
 */
using CyveZo.App.Tracking.Events;
using Tracking.Gandalf;

namespace CyveZo.App.Tracking.Gandalf.Events;

public interface IVolumeEvent : ITrackingEvent
{
	void VolumeChanged(string side, int oldValue, int newValue, uint environment, int programID, string deviceType, bool isInFavorite, string source = "SmartPhone");

	void Split(bool status, uint environment, int programID, string deviceType, bool isInFavorite, string source = "SmartPhone");
}
