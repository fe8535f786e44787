/*
 * Names the side of a hearing instrument.
 */
namespace CyveZo.App.Model
{
	public enum HearingInstrumentSide
	{
		Undefined = 0,
		Left = 1,
		Right = 2,
		/// <summary>
		/// Upper-case names share the values of Left and Right.
		/// </summary>
		LEFT = Left,
		RIGHT = Right,
	}
}
