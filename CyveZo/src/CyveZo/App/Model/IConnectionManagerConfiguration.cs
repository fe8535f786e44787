namespace CyveZo.App.Model
{
	/// <summary>
	/// How the connection manager finds and keeps the hearing instruments.
	/// </summary>
	public interface IConnectionManagerConfiguration : System.ComponentModel.INotifyPropertyChanged
	{
		bool DisconnectWhenGoingToBackground { get; set; }

		bool BLEConnectionEnabled { get; set; }

		bool UseScanForDiscovery { get; set; }

		bool UsePairedDevicesForDiscovery { get; set; }
	}
}
