namespace CyveZo.App.Model.PairingProvider
{
	/// <summary>
	/// Which hearing instruments are bonded with the phone.
	/// </summary>
	public enum PairingConfiguration
	{
		None = 0,
		Left,
		Right,
		Both,
	}
}
