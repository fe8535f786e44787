namespace CyveZo.App.HI.GATT
{
	/// <summary>
	/// Describes the GATT services and names of the hearing instruments. The app only registers
	/// it; nothing asks it yet.
	/// </summary>
	public interface IGATTDescriptionManager
	{
	}
}
