namespace CyveZo.App.Model.Managers.Scanning.Configuration
{
	/// <summary>
	/// Settings of a hearing instrument scan.
	/// </summary>
	public class ScanManagerConfiguration
	{
		/// <summary>Devices heard weaker than this (in dBm) are ignored.</summary>
		public int DiscoverDeviceRssiThreshold { get; set; } = -80;

		/// <summary>How long a search waits for the other side once one instrument is found.</summary>
		public System.TimeSpan SettleTime { get; set; } = System.TimeSpan.FromSeconds(2);
	}
}
