/*
 * Contract for reporting program and mute changes triggered by a Siri phrase, with their result.
 * audioStreaming is a nullable bool, so callers may pass null.
 */
using CyveZo.App.Tracking.Events;

namespace CyveZo.App.Tracking.Gandalf.Events;

public interface ISiriExtensionEvent : ITrackingEvent
{
	void ProgramChanged(bool demoMode, int programIndex, int favoriteId, string programName, string siriPhrase, bool? audioStreaming, string result);

	void MuteChanged(bool demoMode, bool muted, string siriPhrase, bool? audioStreaming, string result);
}
