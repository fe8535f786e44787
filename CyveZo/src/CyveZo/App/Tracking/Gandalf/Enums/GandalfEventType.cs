/*
 * Lists every kind of event the Gandalf tracking classes report. One value is passed as the first
 * argument of EventTracker.Event, and the attribute dictionary sent with it carries the details.
 */
namespace CyveZo.App.Tracking.Gandalf.Enums;

/// <summary>
/// Members are numbered from zero in declaration order. Inserting a member shifts the numeric value
/// of every later member, so anything that stores or compares the numbers rather than the names
/// would then see different events.
/// </summary>
public enum GandalfEventType
{
	ProgramSelected,
	QuickButtonSelected,
	VolumeChanged,
	StreamerVolumeChange,
	SplitVolumeAccessed,
	SoundEnhancerEdited,
	SoundEnhancerAccessed,
	ProgramOverViewAccessed,
	ProgramOverView,
	ProgramEdited,
	FavoriteEdited,
	CloseTermsAndConditions,
	FittingRequestFinished,
	NotificationOpened,
	FirmwareUpdateInstalled,
	FineTuningInstalled,
	GuidingTips,
	Onboarding,
	VolumeMuted,
	DemoMode,
	TSGEdited,
	Watch,
	PackageReceived,
	ChargingStatusChanged,
	MixinStatusChanged,
	FindMyHearingAids,
	FittingRating,
	OptimizeMFI,
	DimensionChanged,
	UserProfileChanged,
	NavigatedTo,
	DirectAudioStreamingSupport,
	/// <summary>
	/// NPSScoreEvent sends both an NPS answer and the NPS activation state under this one value, so
	/// a receiver can only tell them apart by their attribute keys.
	/// </summary>
	NPSScore,
	Instruments,
	SiriProgramChanged,
	SiriMuteChanged,
	LiveAssistanceInvalidNotificationReceived,
	LiveAssistanceSessionStarted,
	LiveAssistanceSessionEnded,
	LiveAssistanceSessionFailed,
	LiveAssistanceSessionNotAnswered,
	LiveAssistanceSessionHangup,
	LiveAssistanceSessionAudioChanged,
	LiveAssistanceSessionVideoChanged,
	LiveAssistanceSessionChatStarted,
	LiveAssistanceChecklistOpened,
	LiveAssistanceNativeSettingOpened,
	LiveAssistanceCloudReportCallAcceptedFailed,
	LiveAssistanceAudioRouteSwitched,
	LiveAssistanceSessionWillEnd,
	LiveAssistanceCallRejectedDueToPermissions,
	LiveAssistanceFittingSaveStarted,
	LiveAssistanceFittingSaveEnded,
	LiveAssistanceCalibrationStarted,
	LiveAssistanceCalibrationInProgress,
	LiveAssistanceCalibrationEnded,
	FitPicActivated,
	CheckMyFitAccessed,
	AccessoryMagicPairingResult,
	AccessoryPhonePairingResult,
	AccessoryFirmwareUpdate,
	AccessoryStereoStatus,
	AccessoryAuracastStatus,
	AccessoryAutoStreamStatus,
	AccessorySoundDelayValue
}
