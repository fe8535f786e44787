/*
 * Contract for TSG setting changes per program. Every method takes programID before environment,
 * and both are uint, so a call with the two swapped still compiles.
 */
using CyveZo.App.Tracking.Events;

namespace CyveZo.App.Tracking.Gandalf.Events;

public interface ITSGEvent : ITrackingEvent
{
	void SetNatucyveZo(uint programID, uint environment, string natucyveZo);

	void SetSoundVariation(uint programID, uint environment, string soundVariation);

	void SetLowCutoffFrequency(uint programID, uint environment, string cutOff, string type);

	void SetHighCutoffFrequency(uint programID, uint environment, string cutOff, string type);
}
