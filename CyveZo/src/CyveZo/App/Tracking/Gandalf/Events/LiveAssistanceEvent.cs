/*
 * Turns live assistance session activity into tracker events: invalid notifications, session start
 * and end, media toggles, checklists, permission outcomes, audio routing, fitting saves and
 * calibration. Each method sends exactly one event, carrying either no data, one key-value pair or
 * one dictionary, and no state is kept between calls. Flags are rendered two ways: TrackOkFail for
 * health and permission checks, and bool.ToString() ("True" or "False") for outcomes such as
 * Connected or Disabled. Receivers must therefore expect the format each key uses.
 */
using CyveZo.App.Tracking.Events;
using CyveZo.App.Tracking.Extensions;
using CyveZo.App.Tracking.Gandalf.Enums;
using CyveZo.App.Tracking.Gandalf.Extensions;
using System.Collections.Generic;

namespace CyveZo.App.Tracking.Gandalf.Events
{
    public class LiveAssistanceEvent : ActionEvent, ILiveAssistanceEvent
    {
        public LiveAssistanceEvent(IEventTracker eventTracker) : base(eventTracker)
        {
        }

        /// <summary>
        /// Each part of the notification gets its own key, so a false tokenOk shows up only under
        /// Token while the other four keys keep their own result.
        /// </summary>
        public void InvalidNotificationReceived(bool sessionOk, bool tokenOk, bool videoObjOk, bool callerNameOk, bool apiKeyOk)
        {
            var eventData = new Dictionary<string, string>
            {
                {"Session", sessionOk.TrackOkFail()},
                {"Token", tokenOk.TrackOkFail()},
                {"Video", videoObjOk.TrackOkFail()},
                {"CallerName", callerNameOk.TrackOkFail()},
                {"ApiKey", apiKeyOk.TrackOkFail()},
            };

            EventTracker.Event(GandalfEventType.LiveAssistanceInvalidNotificationReceived, eventData);
        }

        /// <summary>
        /// Only Connected is always present; the other keys are added only when their input carries
        /// a value, so the key set varies from call to call.
        /// </summary>
        public void SessionStarted(bool didConnect, string connectionIssue, string networkType = null, int? downSpeedInKbps = null, int? upSpeedInKbps = null)
        {
            var eventData = new Dictionary<string, string>
            {
                {"Connected", didConnect.ToString()},
            };

            // ConnectionIssue is recorded only for a failed connection; on success the argument is
            // ignored even if set.
            if (!didConnect)
            {
                eventData["ConnectionIssue"] = connectionIssue;
            }
           
            // Null, empty or whitespace network types leave the key out rather than sending a
            // blank value.
            if(!string.IsNullOrWhiteSpace(networkType))
            {
                eventData["NetworkType"] = networkType;
            }

            // The nullable is formatted only when set, e.g. 512 becomes "512"; null leaves the key
            // out.
            if(downSpeedInKbps.HasValue)
            {
                eventData["DownSpeedInKbps"] = downSpeedInKbps.ToString();
            }

            if (upSpeedInKbps.HasValue)
            {
                eventData["UpSpeedInKbps"] = upSpeedInKbps.ToString();
            }

            EventTracker.Event(GandalfEventType.LiveAssistanceSessionStarted, eventData);
        }

        public void SessionEnded(string endState, bool errorHappened)
        {
            var eventData = new Dictionary<string, string>
            {
                {"EndState", endState},
                {"ErrorHappened", errorHappened.ToString()},
            };

            EventTracker.Event(GandalfEventType.LiveAssistanceSessionEnded, eventData);
        }

        /// <summary>
        /// The error code goes out as decimal text, e.g. -3 becomes "-3".
        /// </summary>
        public void SessionFailed(int errorCode)
        {
            EventTracker.Event(GandalfEventType.LiveAssistanceSessionFailed, "ErrorCode", errorCode.ToString());
        }

        /// <summary>
        /// Bare events like this one carry no key-value data; the event type alone marks the
        /// occurrence.
        /// </summary>
        public void SessionNotAnswered()
        {
            EventTracker.Event(GandalfEventType.LiveAssistanceSessionNotAnswered);
        }

        public void SessionHangup(bool hangup)
        {
            EventTracker.Event(GandalfEventType.LiveAssistanceSessionHangup, "DidHangup", hangup.ToString());
        }

        /// <summary>
        /// Audio and video changes share the key Disabled and are told apart only by their event
        /// type.
        /// </summary>
        public void SessionAudioChanged(bool audioDisabled)
        {
            EventTracker.Event(GandalfEventType.LiveAssistanceSessionAudioChanged, "Disabled", audioDisabled.ToString());
        }

        public void SessionVideoChanged(bool videoDisabled)
        {
            EventTracker.Event(GandalfEventType.LiveAssistanceSessionVideoChanged, "Disabled", videoDisabled.ToString());
        }

        public void SessionChatStarted()
        {
            EventTracker.Event(GandalfEventType.LiveAssistanceSessionChatStarted);
        }

        /// <summary>
        /// Checklist results use TrackOkFail, with one key for each condition checked when the
        /// checklist opens.
        /// </summary>
        public void ChecklistOpened(bool hearingSystem, bool hearingInstrumentPower, bool mobilePower, bool internetEnabled, bool microphoneGranted, bool cameraGranted)
        {
            var eventData = new Dictionary<string, string>
            {
                { "HearingSystem", hearingSystem.TrackOkFail() },
                { "HearingInstrumentPower", hearingInstrumentPower.TrackOkFail() },
                { "MobilePower", mobilePower.TrackOkFail() },
                { "InternetEnabled", internetEnabled.TrackOkFail() },
                { "MicrophoneGranted", microphoneGranted.TrackOkFail() },
                { "CameraGranted", cameraGranted.TrackOkFail() },
            };
            EventTracker.Event(GandalfEventType.LiveAssistanceChecklistOpened, eventData);

        }

        public void NativeSettingsOpened(bool microphoneGranted, bool cameraGranted)
        {
            var eventData = new Dictionary<string, string>
            {
                { "MicrophoneGranted", microphoneGranted.TrackOkFail() },
                { "CameraGranted", cameraGranted.TrackOkFail() },
            };
            EventTracker.Event(GandalfEventType.LiveAssistanceNativeSettingOpened, eventData);

        }


        /// <summary>
        /// This method reports under LiveAssistanceCloudReportCallAcceptedFailed, an event type
        /// name that differs from the method name.
        /// </summary>
        public void NoResponseForCallAcceptedReceived()
        {
            EventTracker.Event(GandalfEventType.LiveAssistanceCloudReportCallAcceptedFailed);
        }

        public void AudioRouteWasChanged(string oldAudioRoute, string newAudioRoute, bool StreamingEnabled)
        {
            var eventData = new Dictionary<string, string>
            {
                {"OldAudioRoute", oldAudioRoute},
                {"NewAudioRoute", newAudioRoute},
                {"StreamingEnabled", StreamingEnabled.ToString()},
            };
            EventTracker.Event(GandalfEventType.LiveAssistanceAudioRouteSwitched, eventData);
        }

        /// <summary>
        /// Uses the same EndState key as SessionEnded, but under its own event type and without an
        /// error flag.
        /// </summary>
        public void SessionWillEnd(string endReason)
        {
            EventTracker.Event(GandalfEventType.LiveAssistanceSessionWillEnd,"EndState", endReason);
        }

        public void CallRejectedDueToPermissions(bool microphoneGranted, bool cameraGranted, bool phoneCallGranted)
        {
            var eventData = new Dictionary<string, string>
            {
                { "MicrophoneGranted", microphoneGranted.TrackOkFail() },
                { "CameraGranted", cameraGranted.TrackOkFail() },
                { "PhoneCallGranted", phoneCallGranted.TrackOkFail() },
            };
            EventTracker.Event(GandalfEventType.LiveAssistanceCallRejectedDueToPermissions, eventData);
        }

        /// <summary>
        /// The fitting pair maps to the FittingSave event types, so search for those names when
        /// tracing these reports.
        /// </summary>
        public void FittingStarted()
        {
            EventTracker.Event(GandalfEventType.LiveAssistanceFittingSaveStarted);
        }

        /// <summary>
        /// WithError carries True or False from bool.ToString().
        /// </summary>
        public void FittingEnded(bool errorsPresent)
        {
            EventTracker.Event(GandalfEventType.LiveAssistanceFittingSaveEnded, "WithError", errorsPresent.ToString());
        }

        public void CalibrationStarted(float startValue)
        {
            EventTracker.Event(GandalfEventType.LiveAssistanceCalibrationStarted);
        }

        public void CalibrationInProgress(float inProgressValue)
        {
            EventTracker.Event(GandalfEventType.LiveAssistanceCalibrationInProgress);
        }

        public void CalibrationEnded(bool succes)
        {
            EventTracker.Event(GandalfEventType.LiveAssistanceCalibrationEnded);
        }
    }
}
