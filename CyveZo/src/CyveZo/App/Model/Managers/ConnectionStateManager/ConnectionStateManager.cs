/*
 * Tracks whether the current hearing system is fully connected and logs only the transitions. The
 * constructor subscribes to the model's system-change event and then calls the handler once
 * itself, so the starting system is evaluated. The handler moves PropertyChanged subscriptions
 * from the previous system's instruments to the new one's. A State change on any of them reruns
 * Update, which compares against the last known value.
 */
using System;
using System.ComponentModel;
using CyveZo.App.Common.Logging;

namespace CyveZo.App.Model.Managers.ConnectionStateManager
{
	/// <summary>
	/// Watches the instruments of the current hearing system (following a switch between live
	/// and demo) and logs when the system becomes connected or loses its connection.
	/// </summary>
	public class ConnectionStateManager : IConnectionStateManager
	{
		private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<ConnectionStateManager>();

		private readonly IHearingModel _hearingModel;
		private IHearingSystem _hearingSystem;

		public ConnectionStateManager(IHearingModel hearingModel)
		{
			_hearingModel = hearingModel ?? throw new ArgumentNullException(nameof(hearingModel));
			_hearingModel.CurrentHearingSystemChanged += OnCurrentHearingSystemChanged;
			// Passing null as the old system is harmless, because the handler unsubscribes from
			// the instruments held in _hearingSystem, not from its argument.
			OnCurrentHearingSystemChanged(null, _hearingModel.CurrentHearingSystem);
		}

		private bool IsHearingSystemConnected { get; set; }

		private void OnCurrentHearingSystemChanged(IHearingSystem oldHearingSystem, IHearingSystem newHearingSystem)
		{
			if (_hearingSystem != null)
			{
				foreach (var instrument in _hearingSystem.Instruments)
				{
					instrument.PropertyChanged -= OnInstrumentPropertyChanged;
				}
			}

			_hearingSystem = newHearingSystem;
			if (_hearingSystem != null)
			{
				foreach (var instrument in _hearingSystem.Instruments)
				{
					instrument.PropertyChanged += OnInstrumentPropertyChanged;
				}
			}

			Update();
		}

		private void OnInstrumentPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(IHearingInstrument.State))
			{
				Update();
			}
		}

		private void Update()
		{
			// A null system counts as not connected. Since IsHearingSystemConnected starts false,
			// nothing is logged until a system first becomes fully connected.
			var connected = _hearingSystem?.HearingSystemFullyConnected() ?? false;
			if (connected != IsHearingSystemConnected)
			{
				IsHearingSystemConnected = connected;
				Logger.Info("Hearing system {0}", connected ? "connected" : "not connected");
			}
		}
	}
}
