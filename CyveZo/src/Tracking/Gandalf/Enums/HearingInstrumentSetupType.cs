/*
 * Setup layouts passed to IInstrumentsEvent.CloudRegistrationDone. Unknown is the last member, so
 * it is not the zero default.
 */
namespace Tracking.Gandalf.Enums;

public enum HearingInstrumentSetupType
{
	MonauralLeft,
	MonauralRight,
	Binaural,
	LeftBimodal,
	RightBimodal,
	CROS,
	Monaural,
	Bimodal,
	BimodalLockedInLeft,
	BimodalLockedInRight,
	Unknown
}
