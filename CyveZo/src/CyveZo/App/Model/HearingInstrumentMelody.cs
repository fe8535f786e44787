/*
 * Melodies an instrument can play. None is 0.
 */
namespace CyveZo.App.Model
{
	public enum HearingInstrumentMelody
	{
		None = 0,
		DoneSound,
		AllreadySet,
	}
}
