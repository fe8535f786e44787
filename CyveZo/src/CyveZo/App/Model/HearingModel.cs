using System;
using System.Linq;

namespace CyveZo.App.Model
{
	/// <summary>
	/// The hearing model. It holds the live hearing system (the user's own instruments, set up by
	/// the connection manager) and, in demo mode, a demo hearing system built from the demo
	/// configuration. <see cref="CurrentHearingSystem"/> is the one the app shows.
	/// </summary>
	public class HearingModel : ObservableObject, IHearingModel
	{
		private readonly IDemoModeConfiguration _demoModeConfiguration;
		private IHearingSystem _currentHearingSystem;
		private HearingInstrumentProfile _hearingInstrumentProfile;
		private bool _demoMode;

		public HearingModel(bool runningInDevice, bool runningOnDroid, IDemoModeConfiguration demoModeConfiguration, HearingInstrumentChecker hearingInstrumentChecker)
		{
			RunningInDevice = runningInDevice;
			RunningOnDroid = runningOnDroid;
			HearingInstrumentChecker = hearingInstrumentChecker;
			_demoModeConfiguration = demoModeConfiguration;

			// Without a device the instruments within reach are the demo instruments: the pairing
			// flow finds and pairs them as the user's own.
			var live = runningInDevice
				? new HearingSystem(
					new HearingInstrument(HearingInstrumentSide.Left, new HearingInstrumentInfo { Side = HearingInstrumentSide.Left }, null, new Volume(128), new Volume(128), null),
					new HearingInstrument(HearingInstrumentSide.Right, new HearingInstrumentInfo { Side = HearingInstrumentSide.Right }, null, new Volume(128), new Volume(128), null),
					HearingSystemConfiguration.None)
				: CreateDemoHearingSystem();
			live.SetConfiguration(HearingSystemConfiguration.None);
			LiveHearingSystem = live;
			foreach (HearingInstrument instrument in LiveHearingSystem.Instruments)
			{
				instrument.SetState(HearingInstrumentState.NotPaired);
			}

			_currentHearingSystem = LiveHearingSystem;

			// Without a device there are no instruments to connect to, so the demo instruments
			// are shown.
			if (!runningInDevice)
			{
				DemoMode = true;
			}
		}

		public event Action<IHearingSystem, IHearingSystem> CurrentHearingSystemChanged;
		public event EventHandler<HearingSystemChangedEventArgs> HearingSystemChanged;

		public bool RunningInDevice { get; }

		public bool RunningOnDroid { get; }

		public HearingInstrumentChecker HearingInstrumentChecker { get; }

		public IHearingSystem LiveHearingSystem { get; }

		public IHearingSystem CurrentHearingSystem => _currentHearingSystem;

		public HearingInstrumentProfile HearingInstrumentProfile => _hearingInstrumentProfile;

		/// <summary>Which of the demo instruments the demo configuration uses.</summary>
		public HearingSystemConfiguration DemoHearingSystemConfiguration =>
			(_demoModeConfiguration?.Configuration ?? new DemoModeConfiguration()).HearingSystemConfiguration;

		/// <summary>
		/// Entering demo mode builds the demo hearing system afresh from the configuration and makes
		/// it current; leaving it makes the live system current again.
		/// </summary>
		public bool DemoMode
		{
			get => _demoMode;
			set
			{
				if (_demoMode == value)
				{
					return;
				}

				_demoMode = value;
				SetCurrentHearingSystem(value ? CreateDemoHearingSystem() : LiveHearingSystem);
				RaisePropertyChanged(nameof(DemoMode));
			}
		}

		public void CreateHearingInstrumentProfile()
		{
			var system = LiveHearingSystem;
			_hearingInstrumentProfile = new HearingInstrumentProfile
			{
				CreatedAt = DateTimeOffset.Now,
				Configuration = system.Configuration,
				HIIDs = system.GetPairedHearingInstruments().Select(hi => hi.HIIDAsString).ToList(),
			};
			RaisePropertyChanged(nameof(HearingInstrumentProfile));
		}

		private void SetCurrentHearingSystem(IHearingSystem hearingSystem)
		{
			var old = _currentHearingSystem;
			if (ReferenceEquals(old, hearingSystem))
			{
				return;
			}

			_currentHearingSystem = hearingSystem;
			RaisePropertyChanged(nameof(CurrentHearingSystem));
			CurrentHearingSystemChanged?.Invoke(old, hearingSystem);
			HearingSystemChanged?.Invoke(this, new HearingSystemChangedEventArgs(old, hearingSystem));
		}

		/// <summary>
		/// Builds the demo instruments described by the demo configuration, connected and in their
		/// configured state.
		/// </summary>
		private HearingSystem CreateDemoHearingSystem()
		{
			var configuration = _demoModeConfiguration?.Configuration ?? new DemoModeConfiguration();
			var translator = _demoModeConfiguration?.Translator;

			HearingInstrument Create(HearingInstrumentSide side)
			{
				var descriptor = configuration.HearingInstruments?.FirstOrDefault(d => d.Side == side) ?? new DemoHearingInstrumentDescriptor { Side = side };
				return DemoHearingInstrumentBuilder.Build(descriptor, translator);
			}

			var left = Create(HearingInstrumentSide.Left);
			var right = Create(HearingInstrumentSide.Right);
			var system = new HearingSystem(left, right, configuration.HearingSystemConfiguration);

			foreach (HearingInstrument instrument in system.Instruments)
			{
				var inUse = configuration.HearingSystemConfiguration switch
				{
					HearingSystemConfiguration.Left => instrument.Side == HearingInstrumentSide.Left,
					HearingSystemConfiguration.Right => instrument.Side == HearingInstrumentSide.Right,
					_ => true,
				};
				instrument.SetState(inUse ? HearingInstrumentState.Connected : HearingInstrumentState.NotUsed);
			}

			return system;
		}
	}
}
