using System;
using System.Collections.Generic;

namespace CyveZo.App.Model
{
	/// <summary>
	/// A pair of hearing instruments (one of them may be absent) and what the app asks of both.
	/// </summary>
	public interface IHearingSystem
	{
		IHearingInstrument Left { get; }
		IHearingInstrument Right { get; }
		IReadOnlyList<IHearingInstrument> Instruments { get; }
		HearingSystemConfiguration Configuration { get; }
		bool HearingSystemFullyConnected { get; }
		bool AnyConnectedHearingInstruments { get; }
		bool AnyConnectingHearingInstruments { get; }

		event Action<HearingSystemConfiguration> HearingSystemConfigurationChanged;
		event Action HearingSystemFittingChanged;

		IHearingInstrument InstrumentForSide(HearingInstrumentSide side);
		IList<IHearingInstrument> GetConnectedHearingInstruments();
		IList<IHearingInstrument> GetPairedHearingInstruments();
		IHearingInstrument GetConnectedHearingInstrument();
		IHearingInstrument GetPairedHearingInstrument();
		IHearingInstrument GetHearingInstrumentWithBestAvailableState();
		void SelectedProgramIndex(ProgramIndex programIndex, bool onlyIfAvailable);
	}
}
