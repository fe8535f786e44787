namespace Gandalf
{
	public partial class Mfi2Checker
	{
		/// <summary>
		/// Whether a negotiated MFi2 state has been stored yet, so the first check has something
		/// to compare with.
		/// </summary>
		private bool IsMfi2StatePersisted()
		{
			return _persistenceManager.GetUserSettingAsBoolNullable("mfi2.negotiated").HasValue;
		}
	}
}
