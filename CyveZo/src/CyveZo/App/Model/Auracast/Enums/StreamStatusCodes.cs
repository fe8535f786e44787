/*
 * Outcomes for a stream; Started is zero and the rest count up from it.
 */
namespace CyveZo.App.Model.Auracast.Enums
{
	public enum StreamStatusCodes
	{
		Started = 0,
		Stopped,
		SuspendedByHigherPriority,
		CommandFailed,
		InvalidBroadcastCode,
		StreamingSourceNotFound,
	}
}
