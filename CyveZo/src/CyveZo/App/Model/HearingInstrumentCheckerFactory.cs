namespace CyveZo.App.Model
{
	/// <summary>
	/// Makes the hearing instrument checker for the hearing model.
	/// </summary>
	public class HearingInstrumentCheckerFactory
	{
		public HearingInstrumentChecker Create() => new HearingInstrumentChecker();
	}
}
