using System;

namespace CyveZo.App.Model
{
	/// <summary>
	/// Identity and version data read from a hearing instrument.
	/// </summary>
	public class HearingInstrumentInfo
	{
		public HearingInstrumentSide Side { get; set; }
		public byte[] HIID { get; set; } = Array.Empty<byte>();
		public string HIIDAsString => HIID == null ? string.Empty : Convert.ToBase64String(HIID);
		public string DeviceName { get; set; }
		public string SerialNumber { get; set; }
		public string FirmwareRevision { get; set; }
		public string HardwareRevision { get; set; }
		public int PrivateLabelId { get; set; }
		public int ProductId { get; set; }
		public string ProductName { get; set; }
		public ulong BluetoothAddress { get; set; }

		private ProductInformation _productInfo;

		/// <summary>The product information read from the device name, unless one was set.</summary>
		public ProductInformation ProductInfo
		{
			get => _productInfo ?? new ProductInformation(DeviceName);
			set => _productInfo = value;
		}

		/// <summary>True from the D ("Dooku") platform on.</summary>
		public bool IsAtLeastDooku => ProductInfo.Platform >= ProductInformationPlatform.D;

		/// <summary>True from the third generation of the D platform on.</summary>
		public bool IsAtLeastDooku3 => ProductInfo.Platform > ProductInformationPlatform.D
			|| (ProductInfo.Platform == ProductInformationPlatform.D && ProductInfo.PlatformGeneration >= 3);

		public bool IsD1 => ProductInfo.Platform == ProductInformationPlatform.D && ProductInfo.PlatformGeneration == 1;

		public bool IsD2 => ProductInfo.Platform == ProductInformationPlatform.D && ProductInfo.PlatformGeneration == 2;

		/// <summary>
		/// The firmware version as shown to the user: prefixed with the platform generation when
		/// it is known (for example "D-1.2.0").
		/// </summary>
		public static string GetFormattedPlatformReleaseVersion(ProductInformationPlatform platform, string firmwareVersion) =>
			platform == ProductInformationPlatform.Unknown || string.IsNullOrEmpty(firmwareVersion)
				? firmwareVersion
				: $"{platform}-{firmwareVersion}";
	}
}
