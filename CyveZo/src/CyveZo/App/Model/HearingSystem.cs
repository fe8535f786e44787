/*
 * Pairs a left and a right instrument with a HearingSystemConfiguration that decides which of them
 * count as in use. Almost every query goes through GetPairedHearingInstruments, so the
 * configuration filters connection, battery, feature and program checks alike. The constructor
 * subscribes to both instruments' PropertyChanged and turns a LastFittedId change into
 * HearingSystemFittingChanged. The two instruments are fixed after construction, and only the
 * configuration changes, through SetConfiguration.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace CyveZo.App.Model
{
	/// <summary>
	/// A hearing system: a left and a right instrument and its configuration (both, left only or
	/// right only in use).
	/// </summary>
	public class HearingSystem : IHearingSystem
	{
		/// <summary>
		/// Preference order for GetHearingInstrumentWithBestAvailableState. An instrument in a
		/// state not listed here is never picked by that loop.
		/// </summary>
		private static readonly HearingInstrumentState[] StateRanking =
		{
			HearingInstrumentState.Connected,
			HearingInstrumentState.Connecting,
			HearingInstrumentState.Disconnected,
			HearingInstrumentState.Paired,
		};

		private HearingSystemConfiguration _configuration;

		public HearingSystem(HearingInstrument left, HearingInstrument right, HearingSystemConfiguration configuration)
		{
			Left = left ?? throw new ArgumentNullException(nameof(left));
			Right = right ?? throw new ArgumentNullException(nameof(right));
			_configuration = configuration;
			// Always two entries with left first, which gives left precedence in every
			// FirstOrDefault below.
			Instruments = new List<IHearingInstrument> { Left, Right };

			foreach (var instrument in Instruments)
			{
				instrument.PropertyChanged += OnInstrumentPropertyChanged;
			}
		}

		public event Action<HearingSystemConfiguration> HearingSystemConfigurationChanged;
		public event Action HearingSystemFittingChanged;

		public IHearingInstrument Left { get; }

		public IHearingInstrument Right { get; }

		public List<IHearingInstrument> Instruments { get; }

		public HearingSystemConfiguration Configuration => _configuration;

		/// <summary>
		/// False when no instrument is in use, and otherwise every instrument in use must be
		/// Connected. For example, a Left configuration with left connected and right disconnected
		/// gives true.
		/// </summary>
		public bool HearingSystemFullyConnected() => GetPairedHearingInstruments().Count > 0
			&& GetPairedHearingInstruments().All(hi => hi.State == HearingInstrumentState.Connected);

		public bool AnyConnectedHearingInstruments() => GetConnectedHearingInstruments().Count > 0;

		public bool AnyConnectingHearingInstruments() => GetPairedHearingInstruments().Any(hi => hi.State == HearingInstrumentState.Connecting);

		public bool AnyPairedHearingInstruments() => GetPairedHearingInstruments().Count > 0;

		public bool AnyConnectedDevices() => AnyConnectedHearingInstruments();

		/// <summary>True when an instrument in use is not connected.</summary>
		public bool AnyConnectivityIssues() => GetPairedHearingInstruments().Any(hi => hi.State != HearingInstrumentState.Connected);

		/// <summary>
		/// Only connected instruments are asked about battery level.
		/// </summary>
		public bool AnyLowBatteries() => GetConnectedHearingInstruments().Any(hi => hi.IsBatteryLevelLow);

		/// <summary>
		/// Requires at least one instrument in use, and every instrument in use must be charging.
		/// </summary>
		public bool IsHIsCharging() => GetPairedHearingInstruments().Count > 0
			&& GetPairedHearingInstruments().All(hi => hi.BatteryChargingState == HIBatteryChargingState.Charging);

		public bool IsAnyHIsCharging() => GetPairedHearingInstruments().Any(hi => hi.BatteryChargingState == HIBatteryChargingState.Charging);

		/// <summary>
		/// In a BiCros system one instrument only picks up sound and sends it to the receiving
		/// instrument on the other ear; the receiver is the one that is not the transmitter.
		/// </summary>
		public IHearingInstrument GetBiCrosReceiver()
		{
			// Returns null unless an instrument in use supports BiCros.
			if (!IsFeatureSupportedByAnyInstrument(SupportedFeatures.BiCros))
			{
				return null;
			}

			// Picks the first instrument, left before right, that lacks BicrosTxSupported. This
			// looks at both instruments regardless of configuration, and gives Left when both have
			// the flag.
			return Instruments.FirstOrDefault(hi => !hi.SupportedHIFeatures.Contains(SupportedFeatures.BicrosTxSupported)) ?? Left;
		}

		public bool IsBiCrosReceiverConnected() => GetBiCrosReceiver()?.State == HearingInstrumentState.Connected;

		public bool IsBiCrosReceiverCharging() => GetBiCrosReceiver()?.BatteryChargingState == HIBatteryChargingState.Charging;

		public bool IsFeatureSupportedByBothInstruments(SupportedFeatures feature)
		{
			var paired = GetPairedHearingInstruments();
			// The Count check makes an empty in-use set give false, because All over an empty list
			// would give true.
			return paired.Count > 0 && paired.All(hi => hi.SupportedHIFeatures.Contains(feature));
		}

		public bool IsFeatureSupportedByAnyInstrument(SupportedFeatures feature) =>
			GetPairedHearingInstruments().Any(hi => hi.SupportedHIFeatures.Contains(feature));

		/// <summary>
		/// True when a fitted (non-streaming) program of an instrument in use has the feature set to
		/// a value other than its first one ("Off").
		/// </summary>
		public bool IsFeatureEnabledForAnyStdFeaturesPrograms(string featureName) =>
			GetPairedHearingInstruments()
				.SelectMany(hi => hi.FittedPrograms)
				.Any(p => p.GetIndexOfCurrentFeatureValueForFeatureWithName(featureName) > 0);

		/// <summary>
		/// Tests each Tsg. name found in the fitted programs of instruments in use.
		/// </summary>
		public bool AnyEnabledTinnitusManagerFeaturesForStdFeaturesPrograms() =>
			TinnitusFeatureNames().Any(IsFeatureEnabledForAnyStdFeaturesPrograms);

		/// <summary>
		/// Needs a TSGEnabled fitted program and some Tsg. feature above its first index. These
		/// need not be in the same program.
		/// </summary>
		public bool AnyEnabledHighLevelTinnitusManagerFeaturesForStdFeaturesPrograms() =>
			GetPairedHearingInstruments().SelectMany(hi => hi.FittedPrograms).Any(p => p.TSGEnabled)
			&& AnyEnabledTinnitusManagerFeaturesForStdFeaturesPrograms();

		/// <summary>
		/// OfType skips programs of other IProgram types, and Distinct makes each name get tested
		/// once.
		/// </summary>
		private IEnumerable<string> TinnitusFeatureNames() =>
			GetPairedHearingInstruments()
				.SelectMany(hi => hi.FittedPrograms)
				.OfType<HearingInstrumentProgram>()
				.SelectMany(p => p.FeatureNames)
				.Where(n => n.StartsWith("Tsg.", StringComparison.Ordinal))
				.Distinct();

		/// <summary>
		/// Any side other than Right, including Undefined, gives Left.
		/// </summary>
		public IHearingInstrument InstrumentForSide(HearingInstrumentSide side) => side == HearingInstrumentSide.Right ? Right : Left;

		/// <summary>
		/// Looks at both instruments and ignores the configuration.
		/// </summary>
		public IHearingInstrument InstrumentWithHIID(string hiid) => Instruments.FirstOrDefault(hi => hi.HIIDAsString == hiid);

		/// <summary>
		/// The bytes are converted to Base64 before matching. Null gives null.
		/// </summary>
		public IHearingInstrument InstrumentWithHIID(byte[] hiid) => hiid == null ? null : InstrumentWithHIID(Convert.ToBase64String(hiid));

		/// <summary>The instruments in use, left first.</summary>
		public List<IHearingInstrument> GetPairedHearingInstruments() => Instruments.Where(IsPartOfConfiguration).ToList();

		public List<IHearingInstrument> GetConnectedHearingInstruments() =>
			GetPairedHearingInstruments().Where(hi => hi.State == HearingInstrumentState.Connected).ToList();

		/// <summary>
		/// Gives Left when Left is in use.
		/// </summary>
		public IHearingInstrument GetPairedHearingInstrument() => GetPairedHearingInstruments().FirstOrDefault();

		public IHearingInstrument GetConnectedHearingInstrument() => GetConnectedHearingInstruments().FirstOrDefault();

		/// <summary>
		/// The instrument in the best state (connected before connecting before disconnected),
		/// left before right; the left one when none is in use.
		/// </summary>
		public IHearingInstrument GetHearingInstrumentWithBestAvailableState()
		{
			var paired = GetPairedHearingInstruments();
			foreach (var state in StateRanking)
			{
				// For example, left Disconnected and right Connecting gives right, and both
				// Connected gives left.
				var instrument = paired.FirstOrDefault(hi => hi.State == state);
				if (instrument != null)
				{
					return instrument;
				}
			}

			// Reached when nothing is in use, or when every instrument in use has a state outside
			// StateRanking.
			return paired.FirstOrDefault() ?? Left;
		}

		/// <summary>Switches the program on every instrument in use.</summary>
		public void SelectedProgramIndex(ProgramIndex programIndex, bool onlyIfAvailable = true)
		{
			// An instrument keeps its current program when it lacks that program, or when the
			// program is unavailable and onlyIfAvailable is true.
			foreach (var instrument in GetPairedHearingInstruments())
			{
				var program = instrument.GetProgramForIndex(programIndex);
				if (program != null && (program.IsAvailable || !onlyIfAvailable))
				{
					instrument.SelectedProgramIndex = programIndex;
				}
			}
		}

		public void SetProgramName(string name, ProgramIndex programIndex)
		{
			// Renames the program on both instruments, whether they are in use or not.
			foreach (var instrument in Instruments)
			{
				var program = instrument.GetProgramForIndex(programIndex);
				if (program != null)
				{
					program.Name = name;
				}
			}
		}

		public void SetConfiguration(HearingSystemConfiguration configuration)
		{
			// Setting the same configuration again raises no event.
			if (_configuration != configuration)
			{
				_configuration = configuration;
				HearingSystemConfigurationChanged?.Invoke(configuration);
			}
		}

		/// <summary>Reports that the instruments were fitted anew.</summary>
		public void RaiseFittingChangedEvent()
		{
			HearingSystemFittingChanged?.Invoke();
		}

		/// <summary>
		/// Left and Right choose by side, and None chooses nothing. Any other configuration falls
		/// back to each instrument's InUse flag.
		/// </summary>
		private bool IsPartOfConfiguration(IHearingInstrument instrument) =>
			_configuration switch
			{
				HearingSystemConfiguration.Left => instrument.Side == HearingInstrumentSide.Left,
				HearingSystemConfiguration.Right => instrument.Side == HearingInstrumentSide.Right,
				HearingSystemConfiguration.None => false,
				_ => instrument.InUse,
			};

		private void OnInstrumentPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only a LastFittedId change is forwarded, and other property changes are ignored.
			if (e.PropertyName == nameof(IHearingInstrument.LastFittedId))
			{
				HearingSystemFittingChanged?.Invoke();
			}
		}
	}
}
