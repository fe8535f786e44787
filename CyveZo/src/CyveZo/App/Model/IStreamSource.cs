namespace CyveZo.App.Model
{
	/// <summary>
	/// A streaming source bonded to a hearing instrument, in a program slot.
	/// </summary>
	public interface IStreamSource
	{
		string Name { get; }

		int ProgramSlot { get; }

		byte[] BondedSerialNumber { get; }
	}
}
