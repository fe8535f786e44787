/*
 * Contract for reporting a quick button selection by environment, index and button id.
 * sourceDimension defaults to "SmartPhone".
 */
using CyveZo.App.Tracking.Events;

namespace CyveZo.App.Tracking.Gandalf.Events;

public interface IQuickButtonEvent : ITrackingEvent
{
	void Selected(int environment, int index, string buttonId, string attrib, string sourceDimension = "SmartPhone");
}
