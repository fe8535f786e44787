/*
 * Screen identifiers for navigation tracking. Each value's number follows declaration order from
 * About as zero, so inserting a member shifts the number of every member after it.
 */
using CyveZo.App.Tracking.Gandalf.Enums;
using Tracking.Gandalf.Events.Implementation;

namespace CyveZo.App.Tracking.Gandalf.Events;

/// <summary>
/// Screens reported by NavigatedTo.
/// </summary>
public enum ViewType
{
	About,
	HIRFUSoftwareUpdates,
	LegalInformation,
	GNOnlineServices,
	FindMyHearingAid,
	FittingRating,
	LearningAboutTheApp,
	ApplyRemoteFittingsInstallGuide,
	RequestAssistance,
	Manufacturer,
	GuidingTips,
	PrivacyPolicy,
	RemoteFittingsDetailsView,
	ApplyRemoteFittingsDetailsView,
	Support,
	TermsAndConditions,
	HIFittingSoftwareUpdates,
	Home,
	Connectivity,
	MyMenu,
	MoreMenu,
	ActivateCheckMyFit,
	CheckMyFit,
	/// <summary>
	/// Fallback for screens with no matching value.
	/// </summary>
	Unknown,
	/// <summary>
	/// Numbering continues after Unknown, so Unknown is neither zero nor the last value.
	/// </summary>
	Consent,
	Finder,
	FittingRatingErrorUpload,
	HelpAndInformation,
	More,
	Normal,
	NudgingArchive,
	PageSheet,
	PairingHealthcareProviderFitPicIntroView,
	PairingPatientFitPicIntroView,
	ROSInstallDetailsEvent,
	ROSPrepareCheckingForHearingInstrument,
	ROSRFTDetails,
	Terms,
	TermsOfUse,
	UpdatesAndRequestsList
}
