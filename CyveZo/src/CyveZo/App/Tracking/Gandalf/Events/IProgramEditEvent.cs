/*
 * Contract for reporting one program edit step as a ProgramEditAction. rename and editLocation
 * default to "N/A", and sourceScreen defaults to "ProgramOverview".
 */
using CyveZo.App.Tracking.Events;

namespace CyveZo.App.Tracking.Gandalf.Events;

public interface IProgramEditEvent : ITrackingEvent
{
	void Edited(uint environment, uint programID, bool isInFavorite, ProgramEditAction actionType, string rename = "N/A", string editLocation = "N/A", string sourceScreen = "ProgramOverview");
}
