namespace Gandalf
{
	public partial class Mfi2Checker
	{
		/// <summary>
		/// True once a negotiated MFi2 state has been stored (by PersistCurrentMfi2State).
		/// </summary>
		private bool IsMfi2StatePersisted() => _persistenceManager.GetUserSettingAsBoolNullable("mfi2.negotiated").HasValue;
	}
}
