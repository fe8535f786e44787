/*
 * Reports the FitPic activation state and Check My Fit access through the base class's
 * EventTracker, implementing the FenreVioPicEvent contract.
 */
using System.Collections.Generic;
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.Events;
using CyveZo.App.Tracking.Extensions;
using CyveZo.App.Tracking.Gandalf.Enums;
using CyveZo.App.Tracking.Gandalf.Events;
using CyveZo.App.Tracking.Gandalf.Extensions;
using Tracking.Gandalf.Events;

namespace Tracking.Gandalf.Events.Implementation;

public class FitPicEvent : ActionEvent, FenreVioPicEvent
{
	public FitPicEvent(IEventTracker eventTracker)
		: base(eventTracker)
	{
	}

	public void FitPicActivationState(bool activated)
	{
		// The flag becomes either "FitPic Enabled" or "FitPic Disabled" under a single key.
		Dictionary<string, string> eventAttributes = new Dictionary<string, string>
		{
			{ "FitPicActivationState", activated ? "FitPic Enabled" : "FitPic Disabled" }
		};

		base.EventTracker.Event(GandalfEventType.FitPicActivated, eventAttributes);
	}

	public void CheckMyFitAccessed()
	{
		// Uses a three-argument overload instead of a dictionary: the event type, its Name() text
		// and "Accessed".
		base.EventTracker.Event(GandalfEventType.CheckMyFitAccessed, GandalfEventType.CheckMyFitAccessed.Name(), "Accessed");
	}
}
