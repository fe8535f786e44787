namespace CyveZo.App.Model
{
	/// <summary>
	/// What the connection manager knows about the hearing system it found or is connected to.
	/// </summary>
	public class HearingSystemDescriptor
	{
		public HearingSystemConfiguration HearingSystemConfiguration { get; set; }
		public DiscoveredHearingSystemStatus DiscoveredHearingSystemStatus { get; set; }
		public HearingSystemSupportedStatus HearingSystemSupportedStatus { get; set; }
		public CyveZo.XPlatform.BleIdentifier.FormFactor? FormFactor { get; set; }
		public bool IsRechargeableSupported { get; set; }
		public bool TrustedBondRequired { get; set; }

		/// <summary>True when every instrument of the configuration has been found.</summary>
		public bool IsComplete =>
			HearingSystemConfiguration switch
			{
				HearingSystemConfiguration.Binaural => DiscoveredHearingSystemStatus == DiscoveredHearingSystemStatus.BothDevicesFound,
				HearingSystemConfiguration.Left => DiscoveredHearingSystemStatus is DiscoveredHearingSystemStatus.LeftDeviceFound or DiscoveredHearingSystemStatus.BothDevicesFound,
				HearingSystemConfiguration.Right => DiscoveredHearingSystemStatus is DiscoveredHearingSystemStatus.RightDeviceFound or DiscoveredHearingSystemStatus.BothDevicesFound,
				_ => false,
			};
	}
}
