/*
 * Contract for reporting an added favorite. When the caller leaves them out, the optional text
 * fields default to "N/A" and sourceScreen defaults to false.
 */
using CyveZo.App.Tracking.Events;
using Tracking.Gandalf;

namespace CyveZo.App.Tracking.Gandalf.Events;

public interface IFavoriteEvent : ITrackingEvent
{
	void Added(uint environment, uint programID, string attrib, string name = "N/A", string autoActivate = "N/A", string locationAdded = "N/A", bool sourceScreen = false);
}
