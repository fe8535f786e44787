using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using GN.Fitting.DeviceStorage.PatientConsentSpace;

namespace CyveZo.App.Model
{
	/// <summary>
	/// One hearing instrument (left or right) of a hearing system: its connection state, battery,
	/// programs, volumes, streaming sources and sound settings. Every change raises
	/// <see cref="INotifyPropertyChanged.PropertyChanged"/> with the property's name.
	/// </summary>
	public interface IHearingInstrument : INotifyPropertyChanged
	{
		HearingInstrumentSide Side { get; }
		HearingInstrumentState State { get; }
		string UUID { get; }
		byte[] HIID { get; }
		string HIIDAsString { get; }
		HearingInstrumentInfo Info { get; }
		string LastFittedId { get; }
		byte[] FittingData { get; }
		bool InUse { get; }
		bool HasDevice { get; }
		bool IsDeviceConnected { get; }
		double ConnectingProgress { get; }

		byte BatteryLevel { get; }
		bool BatteryChargingSupported { get; }
		HIBatteryChargingState BatteryChargingState { get; }
		bool IsBatteryFull { get; }
		bool IsBatteryLevelLow { get; }
		bool InCharger { get; }
		event Action BatteryLowMelodyPlayed;

		IList<IProgram> AllPrograms { get; }
		IEnumerable<IProgram> AvailablePrograms { get; }
		IEnumerable<IProgram> StreamingPrograms { get; }
		IEnumerable<IProgram> FittedPrograms { get; }
		IEnumerable<IProgram> ManualPrograms { get; }
		IEnumerable<IProgram> AutoPrograms { get; }
		int AvailableProgramsVersion { get; }
		IProgram SelectedProgram { get; }
		ProgramIndex SelectedProgramIndex { get; set; }
		bool OngoingProgramChange { get; }
		ProgramCategory[] ProgramCategoryArray { get; }
		event ProgramCategoriesUpdated ProgramCategoriesUpdated;
		IProgram GetProgramForIndex(ProgramIndex programIndex);
		void ResetSelectedProgramToFittedValues(bool writeToHearingInstrument);
		bool IsSelectedProgramAtFittedValues();

		Volume DeviceVolume { get; set; }
		Volume MicrophoneVolume { get; set; }
		Volume DefaultDeviceVolume { get; }
		Volume DefaultMicrophoneVolume { get; }

		GainInfo GainInfo { get; set; }
		void SetGainInfo(GainInfo gainInfo, bool writeToHearingInstrument = true);

		HIMixInState MixInState { get; }
		bool MixInSupported { get; }
		bool HasStreamerMixedIn { get; }
		bool IsStreamingAudio { get; }
		StreamStatusType StreamStatusType { get; set; }
		ObservableCollection<StreamSource> StreamSources { get; }
		/// <summary>The slot streamed from; setting it starts streaming from that source, -1 when none.</summary>
		int CurrentStreamSourceSlotIndex { get; set; }
		event EventHandler<AllStreamSourcesUpdatedEventArgs> AllStreamSourcesUpdated;

		/// <summary>Ends streaming: back to the program used before, or the first fitted one.</summary>
		void StopStream();
		Task<bool> GetAutoStreamEnabled(int programSlot);
		Task SetAutoStreamEnabled(int programSlot, bool enabled);

		bool IsRemoteControlPaired { get; }
		bool IsBTBPaired { get; }
		bool SatisfyActivated { get; }
		bool OngoingSatisfy { get; }
		bool IsRFTEnabled { get; }
		bool AnswerCallsTapFeatureAvailable { get; }
		bool ChangeProgramTapFeatureAvailable { get; }
		bool IsBatchUpdating { get; }
		bool GettingDeviceHistoryRecord { get; }
		bool ApplyingRemoteFineTuningPackage { get; }
		bool IsReceiverInEarSupported { get; }

		/// <summary>The receiver data the instrument reports (current and fitted receiver).</summary>
		byte[] ReceiverInEar { get; }
		bool IsRFUEnabled { get; }
		bool ChangeProgramTapFeatureEnabled { get; set; }
		bool AnswerCallsTapFeatureEnabled { get; set; }
		HearingInstrumentMelody Melody { get; set; }
		ICollection<SupportedFeatures> SupportedHIFeatures { get; }
		Place LastKnownLocation { get; set; }
		event EventHandler<RssiUpdatedEventArgs> RSSIUpdated;

		/// <summary>The fitting's store and hearing care professional, kept in the instrument for consent.</summary>
		PatientConsentStorageSpace GetPatientConsentData();

		/// <summary>Reads the data logging gathered since the last read.</summary>
		Task<ADLInfo> GetADLInfoAsync();

		/// <summary>
		/// Writes a remote fine tuning package (its authentication data and payload) to the
		/// instrument, reporting the written fraction (0 to 1).
		/// </summary>
		Task ApplyRemoteFineTuningPackageAsync(byte[] authenticationData, byte[] payloadData, IProgress<double> progress, System.Threading.CancellationToken cancellationToken);

		void SetBatteryLevel(int batteryLevel);
		void SetBatteryChargerState(HIBatteryChargingState state);
		void SetMixInState(HIMixInState mixInState);
	}
}
