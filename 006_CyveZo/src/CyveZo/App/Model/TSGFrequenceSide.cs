namespace CyveZo.App.Model
{
	/// <summary>
	/// The ear a tinnitus sound generator frequency applies to.
	/// </summary>
	public enum TSGFrequenceSide
	{
		Both = 0,
		Left,
		Right,
	}
}
