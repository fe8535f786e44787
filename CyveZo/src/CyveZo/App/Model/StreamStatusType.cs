/*
 * How a source streams; StreamSource.StreamStatusType defaults to None, zero.
 */
namespace CyveZo.App.Model
{
	public enum StreamStatusType
	{
		None = 0,
		Stream,
		MixIn,
	}
}
