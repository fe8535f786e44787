namespace Gandalf
{
	public partial class Mfi2Checker
	{
		/// <summary>
		/// True once an MFi2 negotiated state has been stored, whatever its value.
		/// </summary>
		private bool IsMfi2StatePersisted() => _persistenceManager.GetUserSettingAsBoolNullable("mfi2.negotiated").HasValue;
	}
}
