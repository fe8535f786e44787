/*
 * Contract for reporting an NPS answer with its ScoreType, decision, score and texts, and for
 * reporting whether NPS is enabled.
 */
using CyveZo.App.Tracking.Events;

namespace CyveZo.App.Tracking.Gandalf.Events;

public interface INPSScoreEvent : ITrackingEvent
{
	void ScoreChanged(ScoreType scoreType, bool userDecision, int score, string npsMultipleChoiceResults, string nPSFreeText);

	void NPSActivationState(bool activated);
}
