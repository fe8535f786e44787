/*
 * Reports finished cloud registration. The global:: prefix is needed because, inside
 * CyveZo.App.Tracking, the name Tracking would bind to that namespace instead.
 */
using CyveZo.App.Tracking.Events;

namespace CyveZo.App.Tracking.Gandalf.Events;

public interface IInstrumentsEvent : ITrackingEvent
{
	void CloudRegistrationDone(string leftHiid, string rightHiid, global::Tracking.Gandalf.Enums.HearingInstrumentSetupType setupType);
}
