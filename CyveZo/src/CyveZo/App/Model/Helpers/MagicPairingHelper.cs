using System.Linq;
using System.Threading.Tasks;
using CyveZo.App.Accessory.Device;

namespace CyveZo.App.Model.Helpers
{
	/// <summary>
	/// An accessory is magic paired when the hearing instruments hold a stream source bonded to
	/// its serial number.
	/// </summary>
	public static class MagicPairingHelper
	{
		/// <summary>
		/// Asks the connected instruments; the call fails (first value false) when none is
		/// connected.
		/// </summary>
		public static Task<(bool IsSuccess, bool IsMagicPairingSupportedAndExist)> IsAccessoryMagicPaired(IAccessoryDevice accessoryDevice, IHearingSystem hearingSystem)
		{
			var connected = hearingSystem?.GetConnectedHearingInstruments();
			if (connected == null || connected.Count == 0)
			{
				return Task.FromResult((false, false));
			}

			return Task.FromResult((true, connected.Any(hi => IsBonded(hi, accessoryDevice))));
		}

		/// <summary>Answers from the stream sources last read from the instruments in use.</summary>
		public static bool IsAccessoryMagicPairedInCache(IAccessoryDevice accessoryDevice, IHearingSystem hearingSystem) =>
			hearingSystem?.GetPairedHearingInstruments().Any(hi => IsBonded(hi, accessoryDevice)) ?? false;

		/// <summary>
		/// Removes the accessory's stream source from every instrument in use; false when an
		/// instrument holding it is not connected.
		/// </summary>
		public static Task<bool> RemoveBondedStreamerOnHearingInstruments(IHearingModel hearingModel, IAccessoryDevice accessoryDevice)
		{
			var success = true;
			foreach (var instrument in hearingModel.CurrentHearingSystem.GetPairedHearingInstruments())
			{
				var bonded = instrument.StreamSources.Where(s => Matches(s, accessoryDevice)).ToList();
				if (bonded.Count == 0)
				{
					continue;
				}

				if (instrument.State != HearingInstrumentState.Connected)
				{
					success = false;
					continue;
				}

				foreach (var streamSource in bonded)
				{
					instrument.StreamSources.Remove(streamSource);
				}
			}

			return Task.FromResult(success);
		}

		/// <summary>Has every instrument in use report its stream sources again.</summary>
		public static void TriggerUpdateStreamSources(IHearingSystem hearingSystem)
		{
			foreach (var instrument in hearingSystem.GetPairedHearingInstruments().OfType<HearingInstrument>())
			{
				instrument.RefreshStreamSources();
			}
		}

		private static bool IsBonded(IHearingInstrument instrument, IAccessoryDevice accessoryDevice) =>
			instrument.StreamSources.Any(s => Matches(s, accessoryDevice));

		private static bool Matches(StreamSource streamSource, IAccessoryDevice accessoryDevice)
		{
			var serialNumber = accessoryDevice?.AdvertisementPackage?.Serialnumber;
			return serialNumber != null && streamSource.BondedSerialNumber != null && streamSource.BondedSerialNumber.SequenceEqual(serialNumber);
		}
	}
}
