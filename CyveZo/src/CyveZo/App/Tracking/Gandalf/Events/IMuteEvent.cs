/*
 * Contract for reporting a mute change on one side. sourceDimension defaults to "SmartPhone" when
 * it is left out.
 */
using CyveZo.App.Tracking.Events;

namespace CyveZo.App.Tracking.Gandalf.Events;

public interface IMuteEvent : ITrackingEvent
{
	void VolumeMuted(string side, bool muted, uint environment, int programID, bool isInFavorite, string deviceType, string sourceDimension = "SmartPhone");
}
