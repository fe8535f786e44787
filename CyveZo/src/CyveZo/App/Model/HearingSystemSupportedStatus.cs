/*
 * States how far a hearing system is supported, with Supported as zero, the default value.
 */
namespace CyveZo.App.Model
{
	public enum HearingSystemSupportedStatus
	{
		Supported = 0,
		SuggestedApp,
		OnlySupportedByOtherApp,
		Unsupported,
	}
}
