/*
 * Declares the contract for a left and right instrument pair. It covers lookups by side or HIID,
 * connection, pairing, charging and battery queries, bi-CROS receiver checks, feature checks
 * across one or both instruments, and program selection and naming. Two events report a new
 * configuration or a fitting change.
 */
using System;
using System.Collections.Generic;

namespace CyveZo.App.Model
{
	/// <summary>
	/// A pair of hearing instruments (one of them may be out of use) and what the app asks of both.
	/// </summary>
	public interface IHearingSystem
	{
		IHearingInstrument Left { get; }
		IHearingInstrument Right { get; }
		List<IHearingInstrument> Instruments { get; }
		HearingSystemConfiguration Configuration { get; }

		/// <summary>
		/// The configuration event passes the new configuration, while the fitting event passes
		/// nothing, so handlers must read what they need from the system.
		/// </summary>
		event Action<HearingSystemConfiguration> HearingSystemConfigurationChanged;
		event Action HearingSystemFittingChanged;

		/// <summary>
		/// An instrument can be looked up by side or by HIID, and the HIID can be given either as a
		/// string or as raw bytes.
		/// </summary>
		IHearingInstrument InstrumentForSide(HearingInstrumentSide side);
		IHearingInstrument InstrumentWithHIID(string hiid);
		IHearingInstrument InstrumentWithHIID(byte[] hiid);
		/// <summary>
		/// The plural forms return lists of instruments, and the singular forms below return a
		/// single instrument.
		/// </summary>
		List<IHearingInstrument> GetConnectedHearingInstruments();
		List<IHearingInstrument> GetPairedHearingInstruments();
		IHearingInstrument GetConnectedHearingInstrument();
		IHearingInstrument GetPairedHearingInstrument();
		IHearingInstrument GetHearingInstrumentWithBestAvailableState();

		bool HearingSystemFullyConnected();
		bool AnyConnectedHearingInstruments();
		bool AnyConnectingHearingInstruments();
		bool AnyPairedHearingInstruments();
		bool AnyConnectedDevices();
		bool AnyConnectivityIssues();
		bool AnyLowBatteries();
		bool IsHIsCharging();
		bool IsAnyHIsCharging();

		IHearingInstrument GetBiCrosReceiver();
		bool IsBiCrosReceiverConnected();
		bool IsBiCrosReceiverCharging();

		/// <summary>
		/// Both variants take the same feature value and differ only in whether every instrument or
		/// any one instrument must support it.
		/// </summary>
		bool IsFeatureSupportedByBothInstruments(SupportedFeatures feature);
		bool IsFeatureSupportedByAnyInstrument(SupportedFeatures feature);
		bool IsFeatureEnabledForAnyStdFeaturesPrograms(string featureName);
		bool AnyEnabledTinnitusManagerFeaturesForStdFeaturesPrograms();
		bool AnyEnabledHighLevelTinnitusManagerFeaturesForStdFeaturesPrograms();

		/// <summary>
		/// When a caller omits onlyIfAvailable, it defaults to true.
		/// </summary>
		void SelectedProgramIndex(ProgramIndex programIndex, bool onlyIfAvailable = true);
		void SetProgramName(string name, ProgramIndex programIndex);
	}
}
