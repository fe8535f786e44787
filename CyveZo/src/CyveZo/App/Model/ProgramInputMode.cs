/*
 * Input modes of a program; Microphone is the zero default.
 */
namespace CyveZo.App.Model
{
	public enum ProgramInputMode
	{
		Microphone = 0,
		StreamingInternal,
		StreamingExternal,
		StreamingSolo,
	}
}
