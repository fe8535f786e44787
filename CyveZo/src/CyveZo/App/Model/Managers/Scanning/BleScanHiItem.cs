using System;
using CyveZo.App.BLE;

namespace CyveZo.App.Model.Managers.Scanning
{
	/// <summary>
	/// A hearing instrument heard during a scan.
	/// </summary>
	public class BleScanHiItem
	{
		public BleScanHiItem(IBLEDevice device, HIAdvertisementPackage advertisementPackage, int rssi)
		{
			Device = device;
			AdvertisementPackage = advertisementPackage;
			Rssi = rssi;
		}

		protected BleScanHiItem()
		{
		}

		public IBLEDevice Device { get; }

		public HIAdvertisementPackage AdvertisementPackage { get; }

		public int Rssi { get; set; }

		public virtual string Uuid => Device?.UUID.ToString();

		public virtual string Name => Device?.Name;

		public virtual HearingInstrumentSide Side => AdvertisementPackage?.IsLeftSide == true ? HearingInstrumentSide.Left : HearingInstrumentSide.Right;

		/// <summary>True for the side of a pair that was not heard.</summary>
		public virtual bool IsMissing => false;

		public bool IsMFiCapable { get; set; }
	}

	/// <summary>
	/// Stands for the side of a binaural pair that was not heard during the scan.
	/// </summary>
	public class InCompleteBleScanHiItem : BleScanHiItem
	{
		private readonly HearingInstrumentSide _side;

		public InCompleteBleScanHiItem(HearingInstrumentSide side)
		{
			_side = side;
		}

		public override string Uuid => null;

		public override string Name => null;

		public override HearingInstrumentSide Side => _side;

		public override bool IsMissing => true;
	}

	/// <summary>
	/// A demo hearing instrument, heard by a scan made without a device.
	/// </summary>
	public class DemoBleScanHiItem : BleScanHiItem
	{
		private readonly IHearingInstrument _instrument;

		public DemoBleScanHiItem(IHearingInstrument instrument)
		{
			_instrument = instrument;
		}

		public override string Uuid => _instrument.UUID;

		public override string Name => _instrument.Info.DeviceName;

		public override HearingInstrumentSide Side => _instrument.Side;
	}
}
