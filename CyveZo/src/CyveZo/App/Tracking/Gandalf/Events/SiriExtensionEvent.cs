/*
 * Records program and mute changes made through a Siri extension. ProgramChanged sends
 * SiriProgramChanged with demo mode, program index, favorite id, program name, phrase, streaming
 * state and response. MuteChanged sends SiriMuteChanged with demo mode, mute state, phrase,
 * streaming state and response.
 */
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.Events;
using CyveZo.App.Tracking.Extensions;
using CyveZo.App.Tracking.Gandalf.Enums;
using CyveZo.App.Tracking.Gandalf.Extensions;
using System.Collections.Generic;

namespace CyveZo.App.Tracking.Gandalf.Events
{
    public class SiriExtensionEvent : ActionEvent, ISiriExtensionEvent
    {
        public SiriExtensionEvent(IEventTracker eventTracker) : base(eventTracker)
        {
        }

        public void ProgramChanged(bool demoMode, int programIndex, int favoriteId, string programName, string siriPhrase, bool? audioStreaming, string result)
        {
            // demoMode is written with bool.ToString, giving True or False. audioStreaming is
            // nullable and goes through the TrackYesNo extension. A null siriPhrase becomes an
            // empty string, while programName and result are passed as given.
            var attributes = new Dictionary<string, string>
                {
                    { "DemoMode", demoMode.ToString() },
                    { "ProgramIndex", programIndex.ToString() },
                    { "FavoriteId", favoriteId.ToString() },
                    { "ProgramName", programName },
                    { "SiriPhrase", siriPhrase ?? string.Empty },
                    { "AudioStreaming", audioStreaming.TrackYesNo() },
                    { "SiriResponse", result }
                };
            EventTracker.Event(GandalfEventType.SiriProgramChanged, attributes);
        }

        public void MuteChanged(bool demoMode, bool muted, string siriPhrase, bool? audioStreaming, string result)
        {
            // Same conversions as ProgramChanged: muted and demoMode become True or False, a null
            // phrase becomes empty, and result is stored under SiriResponse.
            var attributes = new Dictionary<string, string>
                {
                    { "DemoMode", demoMode.ToString() },
                    { "Muted", muted.ToString() },
                    { "SiriPhrase", siriPhrase ?? string.Empty },
                    { "AudioStreaming", audioStreaming.TrackYesNo() },
                    { "SiriResponse", result }
                };
            EventTracker.Event(GandalfEventType.SiriMuteChanged, attributes);
        }

    }
}
