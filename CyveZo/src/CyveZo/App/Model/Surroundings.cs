namespace CyveZo.App.Model
{
	/// <summary>
	/// Unified environment ids of the programs whose sound comes mainly from a streamed or played
	/// source (music, TV sync) rather than from the surroundings.
	/// </summary>
	public enum Surroundings : byte
	{
		Music = 3,
		Music1 = 12,
		TVSync = 23,
	}
}
