namespace CyveZo.App.Model
{
	/// <summary>
	/// The gain bands that can be adjusted.
	/// </summary>
	public enum GainType
	{
		Bass = 0,
		Middle,
		Treble,
	}
}
