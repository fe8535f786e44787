using System.Threading.Tasks;
using CyveZo.App.BLE;
using CyveZo.App.HI.Interfaces;
using CyveZo.App.Model;

namespace CyveZo.App.HI
{
	/// <summary>
	/// The platform side of a connected instrument of the hearing model: it answers from what the
	/// instrument offers, as long as the instrument stays connected.
	/// </summary>
	public class HearingInstrumentPlatform : IHIPlatform
	{
		private readonly HearingInstrument _hearingInstrument;

		public HearingInstrumentPlatform(HearingInstrument hearingInstrument)
		{
			_hearingInstrument = hearingInstrument;
		}

		/// <summary>Whether the instrument offers the hearing-aid audio streaming (ASHA) service.</summary>
		public Task<bool> IsAshaStreamingSupported()
		{
			if (_hearingInstrument.State != HearingInstrumentState.Connected)
			{
				throw new BLEDeviceDisconnectedException(null, $"The {_hearingInstrument.Side} hearing instrument is not connected.");
			}

			return Task.FromResult(_hearingInstrument.IsAshaStreamingSupported);
		}
	}
}
