/*
 * Contract for reporting a program change by index and environment, with where it originated.
 * sourceDimension defaults to "SmartPhone".
 */
using CyveZo.App.Tracking.Events;

namespace CyveZo.App.Tracking.Gandalf.Events;

public interface IProgramEvent : ITrackingEvent
{
	void ChangedProgram(int index, uint environment, string originated, bool isInFavorite, string sourceDimension = "SmartPhone");
}
