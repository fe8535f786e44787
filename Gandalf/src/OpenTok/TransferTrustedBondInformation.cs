/*
 * Packs a stored trusted bond record and its instrument ID into JSON under "id" and "tbi", and
 * writes a received record back into device storage.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using CyveZo.App.BLE;
using CyveZo.App.Common;
using CyveZo.App.HI;
using CyveZo.App.Model;

namespace Gandalf.OpenTok
{
	public class TransferTrustedBondInformation
	{
		/// <summary>
		/// Newtonsoft.Json includes non-public properties marked with JsonProperty, so these
		/// private members are still serialized.
		/// </summary>
		[JsonProperty("id")]
		Guid InstrumentUUID { get; set; }

		[JsonProperty("tbi")]
		TrustedBondInformation TrustedBondInformation { get; set; }

		public static TransferTrustedBondInformation FromDeviceStorage(Guid instrumentID)
		{
			var tbi = DeviceStorage.GetInstance().GetTrustedBondInformation(instrumentID);
			if (tbi != null)
			{
				return new TransferTrustedBondInformation { InstrumentUUID = instrumentID, TrustedBondInformation = tbi.Value };
			}
			return null;
		}

		public async Task ToDeviceStorage()
		{
			var bleManager = await Singleton.Get<IBLEManager>();
			var deviceStorage = DeviceStorage.GetInstance();
			// Any existing record for the instrument is cleared before the new one is saved
			// against a device created from the same ID.
			deviceStorage.ClearTrustedBondInformation(InstrumentUUID);
			deviceStorage.SaveTrustedBondInformation(bleManager.CreateDevice(InstrumentUUID), TrustedBondInformation);
		}
	}
}
