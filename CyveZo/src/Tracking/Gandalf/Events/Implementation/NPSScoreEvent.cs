/*
 * Reports NPS answers and the NPS activation state through the base class's EventTracker. Both go
 * out under GandalfEventType.NPSScore, so the two differ only in their attribute keys.
 */
using System.Collections.Generic;
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.Events;
using CyveZo.App.Tracking.Gandalf.Enums;
using CyveZo.App.Tracking.Gandalf.Events;
using CyveZo.App.Tracking.Gandalf.Extensions;

namespace Tracking.Gandalf.Events.Implementation;

public class NPSScoreEvent : ActionEvent, INPSScoreEvent
{
	public NPSScoreEvent(IEventTracker eventTracker)
		: base(eventTracker)
	{
	}

	public void ScoreChanged(ScoreType scoreType, bool userDecision, int score, string npsMultipleChoiceResults, string nPSFreeText)
	{
		// The switch maps First to "Original" and Second to "Reminder"; None, or any other value,
		// falls through to "Unknown". The score is sent as text, so a score of 9 becomes "9".
		Dictionary<string, string> eventAttributes = new Dictionary<string, string>
		{
			{
				"NPSScoreType",
				scoreType switch
				{
					ScoreType.First => "Original",
					ScoreType.Second => "Reminder",
					_ => "Unknown",
				}
			},
			{
				"NPSUserDecision",
				userDecision ? "UserAccepted" : "UserDeclined"
			},
			{
				"NPSScore",
				score.ToString()
			},
			{ "NPSMultipleChoice", npsMultipleChoiceResults },
			{ "NPSFreeText", nPSFreeText }
		};
		base.EventTracker.Event(GandalfEventType.NPSScore, eventAttributes);
	}

	public void NPSActivationState(bool activated)
	{
		// Receivers matching on exact text get either "NPS Enabled" or "NPS disabled", with the
		// casing exactly as written.
		Dictionary<string, string> eventAttributes = new Dictionary<string, string>
		{
			{ "NPSActivationState", activated ? "NPS Enabled" : "NPS disabled" }
		};

		base.EventTracker.Event(GandalfEventType.NPSScore, eventAttributes);
	}
}
