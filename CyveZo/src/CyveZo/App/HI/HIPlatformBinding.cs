using CyveZo.App.BLE;
using CyveZo.App.HI.Interfaces;

namespace CyveZo.App.HI
{
	/// <summary>
	/// Ties a hearing instrument of the model to the platform device that talks to it, and to the
	/// advertisement the instrument was found with.
	/// </summary>
	public class HIPlatformBinding
	{
		public HIPlatformBinding(IHIPlatform hiPlatform, HIAdvertisementPackage advertisementPackage = null)
		{
			HIPlatform = hiPlatform;
			AdvertisementPackage = advertisementPackage;
		}

		public IHIPlatform HIPlatform { get; }

		/// <summary>The advertisement the instrument was last found with; null when unknown.</summary>
		public HIAdvertisementPackage AdvertisementPackage { get; set; }

		/// <summary>
		/// A new advertisement package holding what the instrument advertised, for reporting the
		/// instrument as found again without scanning for it; empty when nothing is known.
		/// </summary>
		public HIAdvertisementPackage CreateHearingInstrumentBLEAdvertisementPackage()
		{
			var source = AdvertisementPackage;
			var package = source?.AdvertisementPackage != null ? new HIAdvertisementPackage(source.AdvertisementPackage) : new HIAdvertisementPackage();
			if (source != null)
			{
				package.IsLeftSide = source.IsLeftSide;
				package.Brand = source.Brand;
				package.ProductId = source.ProductId;
				package.Serialnumber = source.Serialnumber;
				package.LastFittedId = source.LastFittedId;
				package.FirmwareVersion = source.FirmwareVersion;
				package.HardwarePlatform = source.HardwarePlatform;
				package.DeviceReceiverConfig = source.DeviceReceiverConfig;
				package.OwnNetworkId = source.OwnNetworkId;
				package.OtherNetworkId = source.OtherNetworkId;
				package.DeviceOptions = source.DeviceOptions;
				package.RieDetectData = source.RieDetectData;
			}

			return package;
		}
	}
}
