namespace CyveZo.App.Model.Managers.DFUScanningManager
{
	/// <summary>
	/// Finds hearing instruments that are waiting in firmware update (DFU) mode. The app only
	/// registers it; nothing asks it yet.
	/// </summary>
	public interface IDfuScanningManager
	{
	}
}
