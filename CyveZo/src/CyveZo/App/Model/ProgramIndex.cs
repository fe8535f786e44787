namespace CyveZo.App.Model
{
	/// <summary>
	/// Program slot of a hearing instrument. Slots 0 to 3 hold the fitted programs, 4 to 6 the
	/// phone and mobile-device streaming programs, 7 and up the streaming accessories.
	/// </summary>
	public enum ProgramIndex
	{
		None = -1,
		P1 = 0,
		P2 = 1,
		P3 = 2,
		P4 = 3,
		AutoPhone = 4,
		IPhone = 5,
		BTB = 6,
		StreamerA = 7,
		StreamerB = 8,
		StreamerC = 9,
		Auto = P1,
		Program1 = P1,
		Program2 = P2,
		Program3 = P3,
		Program4 = P4,
		Program5 = 4,
		Program10 = 9,
		PhoneProgram = IPhone,
		BtbProgram = BTB,
		Tv = StreamerA,
	}
}
