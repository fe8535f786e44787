/*
 * Contract for the live assistance session: connecting, ending, failing, unanswered or hung-up
 * calls, audio, video and chat changes, permission checks, audio routing, fitting saves and
 * calibration.
 */
using CyveZo.App.Tracking.Events;

namespace CyveZo.App.Tracking.Gandalf.Events;

public interface ILiveAssistanceEvent : ITrackingEvent
{
	void InvalidNotificationReceived(bool sessionOk, bool tokenOk, bool videoObjOk, bool callerNameOk, bool apiKeyOk);

	/// <summary>
	/// Network type and both speeds are nullable and default to null, so callers can leave them
	/// out.
	/// </summary>
	void SessionStarted(bool didConnect, string connectionIssue, string? networkType = null, int? downSpeedInKbps = null, int? upSpeedInKbps = null);

	void SessionEnded(string endState, bool errorHappened);

	void SessionFailed(int errorCode);

	void SessionNotAnswered();

	void SessionHangup(bool hangup);

	void SessionAudioChanged(bool audioDisabled);

	void SessionVideoChanged(bool videoDisabled);

	void SessionChatStarted();

	void ChecklistOpened(bool hearingSystem, bool hearingInstrumentPower, bool mobilePower, bool internetEnabled, bool microphoneGranted, bool cameraGranted);

	void NativeSettingsOpened(bool microphoneGranted, bool cameraGranted);

	void NoResponseForCallAcceptedReceived();

	void AudioRouteWasChanged(string oldAudioRoute, string newAudioRoute, bool StreamingEnabled);

	void SessionWillEnd(string endReason);

	void CallRejectedDueToPermissions(bool microphoneGranted, bool cameraGranted, bool phoneCallGranted);

	void FittingStarted();

	void FittingEnded(bool errorsPresent);

	/// <summary>
	/// Calibration is reported through three separate calls, started, in progress and ended, and
	/// each call takes its own value.
	/// </summary>
	void CalibrationStarted(float startValue);

	void CalibrationInProgress(float progress);

	void CalibrationEnded(bool succes);
}
