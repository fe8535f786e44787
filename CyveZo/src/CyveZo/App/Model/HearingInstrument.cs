/*
 * Keeps one hearing instrument's state in memory: its connection, battery, sixteen program slots,
 * volumes, gain and streaming. Each change is raised as PropertyChanged through ObservableObject's
 * SetProperty, and derived properties are raised only when their value flips. Selecting a program
 * saves the volumes into the program being left, restores the new program's volumes, logs the
 * switch into a byte log and updates the streaming state; StopStream goes back to the last fitted
 * program. Changes to StreamSources turn the slots from StreamerA upward into streaming programs
 * or empty them again. LogUsage and GetADLInfoAsync share the usage log under a lock.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using GN.Fitting.DeviceStorage.PatientConsentSpace;

namespace CyveZo.App.Model
{
	/// <summary>
	/// A hearing instrument of the model. It holds the instrument's state and changes it on the
	/// calls made on it, raising PropertyChanged for every property that changes.
	/// </summary>
	public class HearingInstrument : ObservableObject, IHearingInstrument
	{
		/// <summary>Program slots of an instrument: fitted, phone and accessory slots.</summary>
		public const int ProgramSlotCount = 16;

		/// <summary>
		/// SetBatteryLevel clamps every level into 0..BatteryLevelFull, so 10 is both the top of
		/// the range and "full", and any level of 2 or less counts as low.
		/// </summary>
		public const int BatteryLevelFull = 10;
		public const int BatteryLevelLow = 2;

		/// <summary>
		/// Holds exactly ProgramSlotCount entries, indexed by (int)ProgramIndex. Empty slots hold
		/// placeholder programs rather than null, so a lookup inside the range never gives null.
		/// </summary>
		private readonly List<IProgram> _programs;
		private HearingInstrumentState _state;
		private double _connectingProgress;
		private bool _isDeviceConnected;
		private int _batteryLevel;
		private bool _batteryChargingSupported;
		private HIBatteryChargingState _batteryChargingState;
		private ProgramIndex _selectedProgramIndex;
		private bool _ongoingProgramChange;
		private int _availableProgramsVersion;
		private Volume _deviceVolume;
		private Volume _microphoneVolume;
		private GainInfo _gainInfo;
		private readonly GainInfo _fittedGainInfo;
		private HIMixInState _mixInState;
		private StreamStatusType _streamStatusType;
		/// <summary>
		/// -1 means no separate stream slot; the CurrentStreamSourceSlotIndex getter then falls
		/// back to the selected program's slot.
		/// </summary>
		private int _currentStreamSourceSlotIndex = -1;
		private bool _isRemoteControlPaired;
		private bool _isBTBPaired;
		private bool _satisfyActivated;
		private bool _ongoingSatisfy;
		private bool _applyingRemoteFineTuningPackage;
		private bool _changeProgramTapFeatureEnabled;
		private bool _answerCallsTapFeatureEnabled;
		private HearingInstrumentMelody _melody;
		/// <summary>
		/// Starts true, so the receiver reads as fine until SetReceiverInEarState(bool) reports
		/// otherwise.
		/// </summary>
		private bool _receiverInEarOk = true;
		private string _lastFittedId = string.Empty;
		private byte[] _receiverInEar = Array.Empty<byte>();
		private bool _inCharger;
		private bool _isBatchUpdating;
		private bool _gettingDeviceHistoryRecord;
		private ushort _satisfyProgress;
		/// <summary>
		/// Starts at the enum's zero value and is updated only when the selection leaves a
		/// non-streaming program; StopStream switches back to it.
		/// </summary>
		private ProgramIndex _lastFittedProgramIndex;
		private Place _lastKnownLocation = Place.Default();
		/// <summary>
		/// Flat bytes, six per record: four bytes of seconds in machine byte order (BitConverter),
		/// then the kind and the value. Every access takes the lock, so a read and a write never
		/// interleave.
		/// </summary>
		private readonly List<byte> _adlLog = new List<byte>();
		/// <summary>
		/// Record kinds: 1 marks a program switch and 2 a volume step.
		/// </summary>
		private const byte AdlProgramRecord = 1;
		private const byte AdlVolumeRecord = 2;

		public HearingInstrument(HearingInstrumentSide side, HearingInstrumentInfo info, IEnumerable<IProgram> programs,
			Volume defaultDeviceVolume, Volume defaultMicrophoneVolume, GainInfo fittedGainInfo)
		{
			Side = side;
			// A null info is replaced by one that carries only the side, so Info is never null and
			// the members that read it need no null check.
			Info = info ?? new HearingInstrumentInfo { Side = side };
			// Computed once here, so later changes to Info's fields do not change UUID.
			UUID = DeriveUuid(Info).ToString();
			DefaultDeviceVolume = defaultDeviceVolume;
			DefaultMicrophoneVolume = defaultMicrophoneVolume;
			_deviceVolume = defaultDeviceVolume;
			_microphoneVolume = defaultMicrophoneVolume;
			// The fitted gain stays fixed; ResetSelectedProgramToFittedValues and
			// IsSelectedProgramAtFittedValues both work against it, while _gainInfo holds the
			// working gain.
			_fittedGainInfo = fittedGainInfo ?? GainInfo.Default(Info);
			_gainInfo = _fittedGainInfo.Clone();

			// Every slot first gets an empty program, so all sixteen entries exist before the
			// given programs are placed.
			_programs = Enumerable.Range(0, ProgramSlotCount).Select(i => (IProgram)HearingInstrumentProgram.Empty((ProgramIndex)i)).ToList();
			foreach (var program in programs ?? Enumerable.Empty<IProgram>())
			{
				var slot = (int)program.Index;
				// A program whose Index is outside 0..15 is skipped without error. A later program
				// with the same index replaces the earlier one in that slot.
				if (slot >= 0 && slot < ProgramSlotCount)
				{
					_programs[slot] = program;
					// Forwards each program's feature change as a PropertyChanged with this name,
					// so listeners of the instrument see feature edits made inside any program.
					program.CurrentFeatureValuesChanged += () => RaisePropertyChanged(AccessoryMessages.CurrentFeatureValuesChanged);
				}
			}

			// One category per slot in a fixed-size array; OnStreamSourcesChanged later overwrites
			// its elements in place.
			ProgramCategoryArray = _programs.Select(p => p.Category).ToArray();
			// The first fitted program in slot order, or P1 when none is fitted. It is set on the
			// field, so construction logs no usage, raises no event and restores no volumes.
			_selectedProgramIndex = FittedPrograms.Select(p => p.Index).DefaultIfEmpty(ProgramIndex.P1).First();

			StreamSources = new ObservableCollection<StreamSource>();
			// The collection starts empty, so the handler runs only on later changes.
			StreamSources.CollectionChanged += OnStreamSourcesChanged;
		}

		#region Events

		public event Action BatteryLowMelodyPlayed;
		public event ProgramCategoriesUpdated ProgramCategoriesUpdated;
		public event EventHandler<AllStreamSourcesUpdatedEventArgs> AllStreamSourcesUpdated;
		public event EventHandler<RssiUpdatedEventArgs> RSSIUpdated;

		#endregion

		#region Identity and connection

		public HearingInstrumentSide Side { get; }

		public HearingInstrumentInfo Info { get; }

		public string UUID { get; }

		public byte[] HIID => Info.HIID;

		public string HIIDAsString => Info.HIIDAsString;

		public string LastFittedId
		{
			get => _lastFittedId;
			set => SetProperty(ref _lastFittedId, value);
		}

		public byte[] FittingData { get; set; }

		/// <summary>The store that fitted the instrument.</summary>
		public string FittingStoreId { get; set; }

		/// <summary>The hearing care professional who fitted the instrument.</summary>
		public string FittingHcpId { get; set; }

		/// <summary>
		/// The instrument logs each program it switches to and each volume step, with the time
		/// (one record: Unix seconds as 4 bytes, kind, value). Reading hands over the log and
		/// starts a new one.
		/// </summary>
		public Task<ADLInfo> GetADLInfoAsync()
		{
			// The method runs synchronously, so listeners see the flag go true and then false
			// within this one call.
			GettingDeviceHistoryRecord = true;
			byte[] data;
			lock (_adlLog)
			{
				// Copy and clear happen under one lock, so a record logged at the same time lands
				// in either this read or the next one, never in both and never in neither.
				data = _adlLog.ToArray();
				_adlLog.Clear();
			}

			GettingDeviceHistoryRecord = false;
			// The timestamp is the time of the read in Unix seconds; an empty log yields an empty
			// array.
			return Task.FromResult(new ADLInfo { ADLData = data, Timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds() });
		}

		/// <summary>
		/// The package is written in blocks while the instrument is connected; the written
		/// payload becomes the instrument's fitting data. A cancelled or failed write leaves the
		/// fitting data as it was.
		/// </summary>
		public async Task ApplyRemoteFineTuningPackageAsync(byte[] authenticationData, byte[] payloadData, IProgress<double> progress, System.Threading.CancellationToken cancellationToken)
		{
			// A null or empty array in either argument throws before the flag is set.
			if (authenticationData is not { Length: > 0 } || payloadData is not { Length: > 0 })
				throw new ArgumentException("The fine tuning package holds no authentication data or payload.");
			if (!IsDeviceConnected)
				throw new InvalidOperationException($"The {Side} hearing instrument is not connected.");

			// Example: a 600-byte payload goes in blocks of 256, 256 and 88 bytes, reporting
			// progress 0.4267, 0.8533 and 1.0.
			const int blockSize = 256;
			ApplyingRemoteFineTuningPackage = true;
			try
			{
				var written = new List<byte>(payloadData.Length);
				for (var offset = 0; offset < payloadData.Length; offset += blockSize)
				{
					// Cancellation and disconnection are checked before each block. FittingData is
					// assigned only after the loop, so an exception here leaves the old data in
					// place.
					cancellationToken.ThrowIfCancellationRequested();
					if (!IsDeviceConnected)
						throw new InvalidOperationException($"The {Side} hearing instrument disconnected during the update.");
					written.AddRange(payloadData.Skip(offset).Take(blockSize));
					progress?.Report((double)written.Count / payloadData.Length);
					// Yields between blocks so other work, such as a state change to disconnected,
					// can run before the next check.
					await Task.Yield();
				}

				FittingData = written.ToArray();
				RaisePropertyChanged(nameof(FittingData));
			}
			finally
			{
				// Clears the flag on success, cancellation and failure alike.
				ApplyingRemoteFineTuningPackage = false;
			}
		}

		private void LogUsage(byte kind, byte value)
		{
			// The cast to uint makes GetBytes return exactly four bytes for the record.
			var seconds = (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			lock (_adlLog)
			{
				_adlLog.AddRange(BitConverter.GetBytes(seconds));
				_adlLog.Add(kind);
				_adlLog.Add(value);
			}
		}

		public PatientConsentStorageSpace GetPatientConsentData() => new PatientConsentStorageSpace(FittingStoreId, FittingHcpId);

		public HearingInstrumentState State => _state;

		/// <summary>
		/// Any state other than NotUsed, Disposed or NotPaired counts as in use; HasDevice mirrors
		/// this value.
		/// </summary>
		public bool InUse => _state != HearingInstrumentState.NotUsed && _state != HearingInstrumentState.Disposed && _state != HearingInstrumentState.NotPaired;

		public bool HasDevice => InUse;

		public bool IsDeviceConnected => _isDeviceConnected;

		public double ConnectingProgress => _connectingProgress;

		public ICollection<SupportedFeatures> SupportedHIFeatures { get; } = new HashSet<SupportedFeatures>();

		public Place LastKnownLocation
		{
			get => _lastKnownLocation;
			// A null place is replaced by the default one, so the getter never returns null.
			set => SetProperty(ref _lastKnownLocation, value ?? Place.Default());
		}

		public bool IsReceiverInEarSupported { get; set; }

		public bool ReceiverInEarOk => _receiverInEarOk;

		public byte[] ReceiverInEar => _receiverInEar;

		public void SetReceiverInEarState(byte[] data)
		{
			// A null array is stored as an empty one.
			_receiverInEar = data ?? Array.Empty<byte>();
			RaisePropertyChanged(nameof(ReceiverInEar));
		}

		public bool IsRFUEnabled { get; set; }

		public bool IsRFTEnabled { get; set; }

		public bool MixInSupported { get; set; }

		/// <summary>Whether the instrument offers the hearing-aid audio streaming (ASHA) service.</summary>
		public bool IsAshaStreamingSupported { get; set; }

		public void SetState(HearingInstrumentState state)
		{
			if (SetProperty(ref _state, state, nameof(State)))
			{
				RaisePropertyChanged(nameof(InUse));
				RaisePropertyChanged(nameof(HasDevice));
				// Each move of the connection state is told as a change of the device link, read
				// with the new state: a drop shows while not connected, a reconnect once connected.
				_isDeviceConnected = state == HearingInstrumentState.Connected;
				RaisePropertyChanged(nameof(IsDeviceConnected));
				if (state == HearingInstrumentState.Connected)
				{
					// Reaching Connected pins the connecting progress to complete. Note that the
					// line above also overwrites any value given through SetIsDeviceConnected.
					SetConnectingProgress(1.0);
				}
			}
		}

		public void SetIsDeviceConnected(bool isDeviceConnected)
		{
			SetProperty(ref _isDeviceConnected, isDeviceConnected, nameof(IsDeviceConnected));
		}

		public void SetConnectingProgress(double progress)
		{
			// Clamped into 0..1; for example 1.3 is stored as 1 and -0.2 as 0.
			SetProperty(ref _connectingProgress, Math.Max(0, Math.Min(1, progress)), nameof(ConnectingProgress));
		}

		public void SetReceiverInEarState(bool ok)
		{
			SetProperty(ref _receiverInEarOk, ok, nameof(ReceiverInEarOk));
		}

		/// <summary>Reports a new signal strength.</summary>
		public void SetRssi(int rssi)
		{
			// Nothing is stored: every call raises the event, even when the value is unchanged.
			RSSIUpdated?.Invoke(this, new RssiUpdatedEventArgs(new RSSIInfo { RSSI = rssi }));
		}

		#endregion

		#region Battery

		/// <summary>
		/// The cast cannot overflow because SetBatteryLevel clamps the level to 0..10.
		/// </summary>
		public byte BatteryLevel => (byte)_batteryLevel;

		public bool BatteryChargingSupported => _batteryChargingSupported;

		public HIBatteryChargingState BatteryChargingState => _batteryChargingState;

		public bool IsBatteryFull => _batteryLevel >= BatteryLevelFull;

		public bool IsBatteryLevelLow => _batteryLevel <= BatteryLevelLow;

		public bool InCharger => _inCharger;

		public void SetInCharger(bool inCharger)
		{
			SetProperty(ref _inCharger, inCharger, nameof(InCharger));
		}

		public void SetBatteryLevel(int batteryLevel)
		{
			// Snapshots taken before the change so that the derived properties are raised only
			// when a threshold is crossed. Example: 3 to 2 flips low and fires the melody event
			// unless charging; 2 to 1 fires nothing; 15 is stored as 10.
			var wasLow = IsBatteryLevelLow;
			var wasFull = IsBatteryFull;
			if (SetProperty(ref _batteryLevel, Math.Max(0, Math.Min(BatteryLevelFull, batteryLevel)), nameof(BatteryLevel)))
			{
				if (wasFull != IsBatteryFull)
				{
					RaisePropertyChanged(nameof(IsBatteryFull));
				}

				if (wasLow != IsBatteryLevelLow)
				{
					RaisePropertyChanged(nameof(IsBatteryLevelLow));
					if (IsBatteryLevelLow && _batteryChargingState != HIBatteryChargingState.Charging)
					{
						// The instrument plays its low-battery melody when the level drops to low.
						BatteryLowMelodyPlayed?.Invoke();
					}
				}
			}
		}

		public void SetBatteryChargerState(HIBatteryChargingState state)
		{
			SetProperty(ref _batteryChargingState, state, nameof(BatteryChargingState));
		}

		public void SetRechargeableStatus(bool rechargeable)
		{
			SetProperty(ref _batteryChargingSupported, rechargeable, nameof(BatteryChargingSupported));
		}

		#endregion

		#region Programs

		public IList<IProgram> AllPrograms => _programs;

		public IEnumerable<IProgram> AvailablePrograms => _programs.Where(p => p.IsAvailable);

		public IEnumerable<IProgram> FittedPrograms => _programs.Where(p => p.IsAvailable && !p.IsStreamingProgram);

		public IEnumerable<IProgram> ManualPrograms => _programs.Where(p => p.IsAvailable && p.IsManualProgram);

		public IEnumerable<IProgram> AutoPrograms => _programs.Where(p => p.IsAvailable && p.IsAutoProgram);

		public IEnumerable<IProgram> StreamingPrograms => _programs.Where(p => p.IsAvailable && p.IsStreamingProgram);

		public int AvailableProgramsVersion => _availableProgramsVersion;

		public ProgramCategory[] ProgramCategoryArray { get; }

		public IProgram SelectedProgram => GetProgramForIndex(_selectedProgramIndex);

		public bool OngoingProgramChange => _ongoingProgramChange;

		public IProgram GetProgramForIndex(ProgramIndex programIndex)
		{
			var slot = (int)programIndex;
			return slot >= 0 && slot < _programs.Count ? _programs[slot] : null;
		}

		/// <summary>
		/// Switches to an available program. The volumes of the program left are kept in it, and
		/// the new program starts at the volumes last used in it (or the defaults).
		/// </summary>
		public ProgramIndex SelectedProgramIndex
		{
			get => _selectedProgramIndex;
			set
			{
				var program = GetProgramForIndex(value);
				// Reselecting the same index, or choosing an index out of range or unavailable,
				// returns without touching the change flag or the volumes.
				if (value == _selectedProgramIndex || program == null || !program.IsAvailable)
				{
					return;
				}

				SetProperty(ref _ongoingProgramChange, true, nameof(OngoingProgramChange));

				var previous = SelectedProgram;
				if (previous != null)
				{
					// Muted volumes are not saved into the program being left, so it keeps its
					// last unmuted level for the next time it is selected.
					if (!_deviceVolume.Muted)
					{
						previous.LastKnownDeviceVolume = _deviceVolume;
					}

					if (!_microphoneVolume.Muted)
					{
						previous.LastKnownMicrophoneVolume = _microphoneVolume;
					}
				}

				// When previous is null the lifted negation yields null and ?? makes it false.
				// Only leaving a non-streaming program updates the index, so going from one stream
				// to another keeps the last fitted program.
				if (!previous?.IsStreamingProgram ?? false)
				{
					_lastFittedProgramIndex = _selectedProgramIndex;
				}

				_selectedProgramIndex = value;
				// Logs the new slot number as the record value.
				LogUsage(AdlProgramRecord, (byte)value);
				RaisePropertyChanged(nameof(SelectedProgramIndex));
				RaisePropertyChanged(nameof(SelectedProgram));

				// Undefined volumes fall back to the defaults. SetVolumeFields writes the fields
				// directly, so the restore is neither logged nor saved back into the program.
				SetVolumeFields(program.LastKnownDeviceVolume.IsUndefined() ? DefaultDeviceVolume : program.LastKnownDeviceVolume,
					program.LastKnownMicrophoneVolume.IsUndefined() ? DefaultMicrophoneVolume : program.LastKnownMicrophoneVolume);
				// Runs after the index has changed, so it sees the newly selected program.
				UpdateStreamingState();

				// The instrument ends its program change after the write: on the next turn of the
				// main loop, once the caller has gone on (a favourite applies its gains first).
				var context = System.Threading.SynchronizationContext.Current;
				// Without a synchronization context, as on a thread with none, the flag is cleared
				// before the setter returns.
				if (context != null)
					context.Post(_ => SetProperty(ref _ongoingProgramChange, false, nameof(OngoingProgramChange)), null);
				else
					SetProperty(ref _ongoingProgramChange, false, nameof(OngoingProgramChange));
			}
		}

		public void ResetSelectedProgramToFittedValues(bool writeToHearingInstrument)
		{
			// Only a HearingInstrumentProgram resets its features; with any other program the gain
			// and volumes are still reset.
			if (SelectedProgram is HearingInstrumentProgram program)
			{
				program.ResetFeaturesToFittedValues();
				// Undefined makes the next selection of this program start at the default volumes.
				program.LastKnownDeviceVolume = Volume.Undefined;
				program.LastKnownMicrophoneVolume = Volume.Undefined;
			}

			SetGainInfo(_fittedGainInfo.Clone(), writeToHearingInstrument);
			// Written directly to the fields, so the reset is not logged as volume steps.
			SetVolumeFields(DefaultDeviceVolume, DefaultMicrophoneVolume);
		}

		/// <summary>
		/// The != false test counts a null selection, or a program that is not a
		/// HearingInstrumentProgram, as being at fitted values.
		/// </summary>
		public bool IsSelectedProgramAtFittedValues() =>
			(SelectedProgram as HearingInstrumentProgram)?.IsAtFittedValues != false
			&& Equals(_gainInfo, _fittedGainInfo)
			&& _deviceVolume == DefaultDeviceVolume
			&& _microphoneVolume == DefaultMicrophoneVolume;

		public void RaiseAvailableProgramsPropertyChanged()
		{
			// The counter rises on every call, so bindings get a value that always differs even
			// when the set of programs is the same.
			_availableProgramsVersion++;
			RaisePropertyChanged(nameof(AvailableProgramsVersion));
			RaisePropertyChanged(nameof(AvailablePrograms));
		}

		/// <summary>Makes a program slot available or not, as a hearing care professional can.</summary>
		public void SetProgramAvailable(ProgramIndex programIndex, bool available)
		{
			// No event is raised when the slot is already in the requested state or is not a
			// HearingInstrumentProgram.
			if (GetProgramForIndex(programIndex) is HearingInstrumentProgram program && program.IsAvailable != available)
			{
				program.IsAvailable = available;
				RaiseAvailableProgramsPropertyChanged();
			}
		}

		#endregion

		#region Volume and sound

		public Volume DefaultDeviceVolume { get; }

		public Volume DefaultMicrophoneVolume { get; }

		public Volume DeviceVolume
		{
			get => _deviceVolume;
			set
			{
				// Only a real change with a program selected is saved into that program. Unlike a
				// program switch, this path saves a muted volume too; only unmuted levels are
				// logged.
				if (value != _deviceVolume && SelectedProgram != null)
				{
					if (!value.Muted)
					{
						LogUsage(AdlVolumeRecord, value.CurrentVolume);
					}

					SelectedProgram.LastKnownDeviceVolume = value;
				}

				// The field is updated even when no program is selected.
				SetProperty(ref _deviceVolume, value);
			}
		}

		public Volume MicrophoneVolume
		{
			get => _microphoneVolume;
			set
			{
				if (value != _microphoneVolume && SelectedProgram != null)
				{
					SelectedProgram.LastKnownMicrophoneVolume = value;
				}

				SetProperty(ref _microphoneVolume, value);
			}
		}

		/// <summary>
		/// A copy of the instrument's gain: a change made to it reaches the instrument only when
		/// it is set back.
		/// </summary>
		public GainInfo GainInfo
		{
			get => _gainInfo.Clone();
			set => SetGainInfo(value);
		}

		public void SetGainInfo(GainInfo gainInfo, bool writeToHearingInstrument = true)
		{
			// A null or equal gain is ignored and raises no event.
			if (gainInfo == null || Equals(gainInfo, _gainInfo))
			{
				return;
			}

			_gainInfo = gainInfo.Clone();
			RaisePropertyChanged(nameof(GainInfo));
		}

		public HearingInstrumentMelody Melody
		{
			get => _melody;
			set => SetProperty(ref _melody, value);
		}

		public bool SatisfyActivated
		{
			get => _satisfyActivated;
			set => SetProperty(ref _satisfyActivated, value);
		}

		public bool OngoingSatisfy
		{
			get => _ongoingSatisfy;
			set => SetProperty(ref _ongoingSatisfy, value);
		}

		public bool ApplyingRemoteFineTuningPackage
		{
			get => _applyingRemoteFineTuningPackage;
			set => SetProperty(ref _applyingRemoteFineTuningPackage, value);
		}

		public bool ChangeProgramTapFeatureEnabled
		{
			get => _changeProgramTapFeatureEnabled;
			set => SetProperty(ref _changeProgramTapFeatureEnabled, value);
		}

		public bool AnswerCallsTapFeatureEnabled
		{
			get => _answerCallsTapFeatureEnabled;
			set => SetProperty(ref _answerCallsTapFeatureEnabled, value);
		}

		/// <summary>
		/// The tap switch needs at least two fitted programs to move between.
		/// </summary>
		public bool ChangeProgramTapFeatureAvailable => FittedPrograms.Count() > 1;

		public bool IsBatchUpdating
		{
			get => _isBatchUpdating;
			set => SetProperty(ref _isBatchUpdating, value);
		}

		public bool GettingDeviceHistoryRecord
		{
			get => _gettingDeviceHistoryRecord;
			set => SetProperty(ref _gettingDeviceHistoryRecord, value);
		}

		public ushort SatisfyProgress => _satisfyProgress;

		public void SetSatisfyActivated(bool activated)
		{
			SatisfyActivated = activated;
		}

		public void SetSatisfyProgress(ushort progress)
		{
			SetProperty(ref _satisfyProgress, progress, nameof(SatisfyProgress));
			// Any nonzero progress marks Satisfy as ongoing, and 0 clears it.
			OngoingSatisfy = progress > 0;
		}

		/// <summary>
		/// Available with MFi2 support or with a paired BTB.
		/// </summary>
		public bool AnswerCallsTapFeatureAvailable => SupportedHIFeatures.Contains(SupportedFeatures.MFi2) || IsBTBPaired;

		private void SetVolumeFields(Volume deviceVolume, Volume microphoneVolume)
		{
			SetProperty(ref _deviceVolume, deviceVolume, nameof(DeviceVolume));
			SetProperty(ref _microphoneVolume, microphoneVolume, nameof(MicrophoneVolume));
		}

		#endregion

		#region Streaming

		public ObservableCollection<StreamSource> StreamSources { get; }

		public HIMixInState MixInState => _mixInState;

		/// <summary>
		/// Only these five states count as a streamer mixed in; PhoneMic, CallMixIn and the other
		/// mix-in states do not.
		/// </summary>
		public bool HasStreamerMixedIn => _mixInState is HIMixInState.StreamerMixIn or HIMixInState.StreamMixIn or HIMixInState.StreamCrosslinkMixIn
			or HIMixInState.MixedWith_StreamingAccessory or HIMixInState.MixedWith_TVStreamer;

		public bool IsStreamingAudio => _streamStatusType != StreamStatusType.None;

		public StreamStatusType StreamStatusType
		{
			get => _streamStatusType;
			set => SetStreamStatus(value);
		}

		/// <summary>
		/// The program slot the instrument plays from: the stream's slot while one streams or is
		/// mixed in, else the selected program's slot (callers index the slot arrays with it).
		/// </summary>
		public int CurrentStreamSourceSlotIndex
		{
			// Example: with no stream slot stored (-1), the getter returns the selected program's
			// slot number.
			get => _currentStreamSourceSlotIndex < 0 ? (int)_selectedProgramIndex : _currentStreamSourceSlotIndex;
			// Any negative value is stored as -1.
			set => SetProperty(ref _currentStreamSourceSlotIndex, value < 0 ? -1 : value);
		}

		public bool IsRemoteControlPaired => _isRemoteControlPaired;

		public bool IsBTBPaired => _isBTBPaired;

		public void SetMixInState(HIMixInState mixInState)
		{
			if (SetProperty(ref _mixInState, mixInState, nameof(MixInState)))
			{
				RaisePropertyChanged(nameof(HasStreamerMixedIn));
			}
		}

		public void SetIsRemoteControlPaired(bool paired)
		{
			SetProperty(ref _isRemoteControlPaired, paired, nameof(IsRemoteControlPaired));
		}

		public void SetIsBTBPaired(bool paired)
		{
			SetProperty(ref _isBTBPaired, paired, nameof(IsBTBPaired));
		}

		/// <summary>
		/// Streams or mixes in from a source that has no program of its own (such as an Auracast
		/// broadcast in slot 6); a negative slot ends it.
		/// </summary>
		public void SetExternalStream(int slotIndex, HIMixInState mixInState)
		{
			CurrentStreamSourceSlotIndex = slotIndex;
			// A negative slot sets both the mix-in state and the stream status to None; otherwise
			// the given state is set and the status becomes MixIn.
			SetMixInState(slotIndex < 0 ? HIMixInState.None : mixInState);
			SetStreamStatus(slotIndex < 0 ? StreamStatusType.None : StreamStatusType.MixIn);
		}

		private void SetStreamStatus(StreamStatusType status)
		{
			var wasStreaming = IsStreamingAudio;
			// IsStreamingAudio is raised only when the status crosses to or from None; for
			// example, Stream to MixIn raises only StreamStatusType.
			if (SetProperty(ref _streamStatusType, status, nameof(StreamStatusType)) && wasStreaming != IsStreamingAudio)
			{
				RaisePropertyChanged(nameof(IsStreamingAudio));
			}
		}

		public void StopStream()
		{
			// Only a streaming selection is switched back. The setter's guards apply, so if the
			// last fitted program is unavailable the selection stays.
			if (SelectedProgram?.IsStreamingProgram == true)
			{
				SelectedProgramIndex = _lastFittedProgramIndex;
			}

			CurrentStreamSourceSlotIndex = -1;
		}

		/// <summary>Reports the stream sources again, as after reading them from the instrument.</summary>
		public void RefreshStreamSources()
		{
			AllStreamSourcesUpdated?.Invoke(this, new AllStreamSourcesUpdatedEventArgs(Side, StreamSources.ToList()));
		}

		/// <summary>
		/// Gives false when no source uses that slot.
		/// </summary>
		public Task<bool> GetAutoStreamEnabled(int programSlot) =>
			Task.FromResult(StreamSources.FirstOrDefault(s => s.ProgramSlot == programSlot)?.IsAutoStreamEnabled ?? false);

		public Task SetAutoStreamEnabled(int programSlot, bool enabled)
		{
			var source = StreamSources.FirstOrDefault(s => s.ProgramSlot == programSlot);
			// No event is raised when no source uses the slot or the value is unchanged.
			if (source != null && source.IsAutoStreamEnabled != enabled)
			{
				source.IsAutoStreamEnabled = enabled;
				AllStreamSourcesUpdated?.Invoke(this, new AllStreamSourcesUpdatedEventArgs(Side, StreamSources.ToList()));
			}

			return Task.CompletedTask;
		}

		/// <summary>
		/// A streaming program streams from its own slot; leaving it for a fitted program ends
		/// that stream. A source mixed in while on a fitted program is left as it is.
		/// </summary>
		private void UpdateStreamingState()
		{
			var program = SelectedProgram;
			if (program != null && program.IsStreamingProgram)
			{
				CurrentStreamSourceSlotIndex = (int)program.Index;
				SetStreamStatus(StreamStatusType.Stream);
			}
			else if (_streamStatusType == StreamStatusType.Stream)
			{
				CurrentStreamSourceSlotIndex = -1;
				SetStreamStatus(StreamStatusType.None);
			}
		}

		/// <summary>
		/// A stream source added to a slot makes that slot an available streaming program; a
		/// removed one takes it away again.
		/// </summary>
		private void OnStreamSourcesChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Every streamer slot is rebuilt from the current collection on any change, so adds,
			// removals, replacements and resets are all handled the same way.
			for (var slot = (int)ProgramIndex.StreamerA; slot < ProgramSlotCount; slot++)
			{
				var source = StreamSources.FirstOrDefault(s => s.ProgramSlot == slot);
				var current = _programs[slot];
				// A new program is made only when the slot is unavailable or the name differs; a
				// source with the same name keeps the existing program and its saved volumes.
				if (source != null && (!current.IsAvailable || current.Name != source.Name))
				{
					var program = new HearingInstrumentProgram((ProgramIndex)slot, source.Name, 0, 0, source.Category, ProgramInputMode.StreamingExternal,
						source.ProximityAccessoryCategory, false, false, true, null)
					{
						IsAvailable = source.IsAvailable,
					};
					_programs[slot] = program;
					program.CurrentFeatureValuesChanged += () => RaisePropertyChanged(AccessoryMessages.CurrentFeatureValuesChanged);
					ProgramCategoryArray[slot] = source.Category;
				}
				else if (source == null && current.IsAvailable && current.IsStreamingProgram)
				{
					// Only a streaming program is cleared; a non-streaming program in a slot
					// without a source stays.
					_programs[slot] = HearingInstrumentProgram.Empty((ProgramIndex)slot);
					ProgramCategoryArray[slot] = ProgramCategory.Unknown;
					if (_selectedProgramIndex == (ProgramIndex)slot)
					{
						// If the emptied slot was selected, the selection moves to the first
						// fitted program, or to P1 when there is none.
						SelectedProgramIndex = FittedPrograms.Select(p => p.Index).DefaultIfEmpty(ProgramIndex.P1).First();
					}
				}
			}

			// These three events fire on every collection change, even when no slot changed.
			RaiseAvailableProgramsPropertyChanged();
			ProgramCategoriesUpdated?.Invoke();
			AllStreamSourcesUpdated?.Invoke(this, new AllStreamSourcesUpdatedEventArgs(Side, StreamSources.ToList()));
		}

		#endregion

		/// <summary>
		/// An id in the form the Bluetooth layer makes from a device address (six address bytes, then its fixed
		/// tail), so the device created from it has this same id.
		/// </summary>
		private static Guid DeriveUuid(HearingInstrumentInfo info)
		{
			var bytes = new byte[] { 0, 0, 0, 0, 0, 0, 0x4E, 0x25, 0x8B, 0x93, 0x6A, 0x9D, 0xA9, 0x77, 0x3E, 0xF9 };
			var source = System.Text.Encoding.UTF8.GetBytes($"{info.Side}:{info.SerialNumber}:{info.HIIDAsString}");
			// Each UTF-8 byte i is XORed into position i % 6, and the other ten bytes stay as
			// given. Example: a 14-byte string folds bytes 0-5, 6-11 and 12-13 onto positions 0-5,
			// 0-5 and 0-1.
			for (var i = 0; i < source.Length; i++)
			{
				bytes[i % 6] ^= source[i];
			}

			// The same side, serial number and HIID always give the same Guid.
			return new Guid(bytes);
		}

		public override string ToString() => $"{Side} {Info.DeviceName} {State}";
	}
}
