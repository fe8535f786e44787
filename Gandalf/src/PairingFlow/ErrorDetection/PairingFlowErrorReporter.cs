/*
 * Turns pairing-related events and platform checks into PairingFlowErrorEnum values raised through
 * OnError. The constructor subscribes to connection discovery, BLE state and pairing changes, and
 * Dispose removes those subscriptions. Discovery idle statuses map straight to errors, and a
 * pairing change always asks for a silent restart of the entry flow. A BLE state change reruns
 * PerformErrorCheckAsync and raises only results that are not OK. PerformErrorCheckAsync can also
 * be called directly to test permissions, location and Bluetooth before pairing.
 */
using System;
using System.Threading.Tasks;
using H.Mobile;
using CyveZo.App.BLE;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;
using CyveZo.App.Model.PairingProvider;
using Gandalf.Classes;
using Gandalf.Extensions;
using Gandalf.Location;
using Gandalf.PairingFlow.Interfaces;

namespace Gandalf.PairingFlow.ErrorDetection
{
	public class PairingFlowErrorReporter : IPairingFlowErrorReporter, IDisposable
	{
		private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<PairingFlowErrorReporter>();
		public event EventHandler<PairingFlowErrorEnum> OnError;
		public event EventHandler ErrorCleared;

		private readonly IBLEManager _bleManager;
		private readonly IPermissionManager _permissionManager;
		private readonly ILocationManager _locationManager;
		private readonly IConnectionManager _connectionManager;
		private readonly IPairingProvider _pairingProvider;

		public PairingFlowErrorReporter(
			IBLEManager bleManager,
			IConnectionManager connectionManager,
			IPairingProvider pairingProvider,
			IPermissionManager permissionManager,
			ILocationManager locationManager)
		{
			_bleManager = bleManager ?? throw new ArgumentNullException(nameof(bleManager));
			_connectionManager = connectionManager ?? throw new ArgumentNullException(nameof(connectionManager));
			_pairingProvider = pairingProvider ?? throw new ArgumentNullException(nameof(pairingProvider));
			_permissionManager = permissionManager ?? throw new ArgumentNullException(nameof(permissionManager));
			_locationManager = locationManager ?? throw new ArgumentNullException(nameof(locationManager));
			// Every argument is checked before this call, so subscriptions are made only when all
			// five dependencies are present, and handlers are live as soon as the object exists.
			Attach();
		}
		private void Attach()
		{
			_connectionManager.DiscoverStateChanged += ConnectionManager_DiscoverStateChanged;
			_bleManager.OnStateChanged += BleManager_OnStateChanged;
			_pairingProvider.OnPairingChanged += PairingProvider_OnPairingChanged;
		}

		private void Detach()
		{
			_connectionManager.DiscoverStateChanged -= ConnectionManager_DiscoverStateChanged;
			_bleManager.OnStateChanged -= BleManager_OnStateChanged;
			_pairingProvider.OnPairingChanged -= PairingProvider_OnPairingChanged;
		}

		private void PairingProvider_OnPairingChanged(object sender, EventArgs e)
		{
			RaiseError(PairingFlowErrorEnum.RestartEntryFlowDontShowError);
		}

		private void BleManager_OnStateChanged(BLEState state)
		{
			// The state argument is ignored, and the check rereads the manager's state. The task
			// is not awaited, so the handler returns before the check finishes.
			PerformErrorCheckAndReportIfFoundAsync().FireAndForgetSafeAsync();
		}

		private void ConnectionManager_DiscoverStateChanged(ConnectionManagerDiscoverState discoverState, ConnectionManagerDiscoverIdleStatus discoverIdleStatus)
		{
			Logger.Trace($"ConnectionManager_DiscoverStateChanged, discoverState = {discoverState}, discoverIdleStatus = {discoverIdleStatus}");
			// Idle statuses without a case below raise nothing.
			switch (discoverIdleStatus)
			{
				case ConnectionManagerDiscoverIdleStatus.ManuallyInitiatedPairingFailure:
					// Any status other than OnlySupportedByOtherApp and SuggestedApp ends in
					// FailedUnsupportedHIs here. In the automatic-reconnect case below, an
					// unlisted status gives FailedHIsDisconnected instead.
					if (_connectionManager.HearingSystemDescriptor.HearingSystemSupportedStatus == HearingSystemSupportedStatus.OnlySupportedByOtherApp)
					{
						RaiseError(PairingFlowErrorEnum.FailedOnlySupportedByOtherApp);
						break;
					}
					else if (_connectionManager.HearingSystemDescriptor.HearingSystemSupportedStatus == HearingSystemSupportedStatus.SuggestedApp)
					{
						RaiseError(PairingFlowErrorEnum.SupportedBySuggestedApp);
						break;
					}
					else
					{
						RaiseError(PairingFlowErrorEnum.FailedUnsupportedHIs);
						break;
					}

				case ConnectionManagerDiscoverIdleStatus.BLEStateOff:
					RaiseError(PairingFlowErrorEnum.BluetoothIsOff);
					break;

				case ConnectionManagerDiscoverIdleStatus.NoPairedHIs:
					RaiseError(PairingFlowErrorEnum.FailedNoPairedHIs);
					break;

				case ConnectionManagerDiscoverIdleStatus.PairingRequestRejectedAuthenticationNotAccepted:
					RaiseError(PairingFlowErrorEnum.FailedTrustedBondAuthNotAccepted);
					break;

				case ConnectionManagerDiscoverIdleStatus.PairingRequestRejectedAuthenticationBlocked:
					RaiseError(PairingFlowErrorEnum.FailedTrustedBondAuthBlocked);
					break;

				case ConnectionManagerDiscoverIdleStatus.AutomaticallyReconnectPairingFailure:

					PairingFlowErrorEnum error;

					switch (_connectionManager.HearingSystemDescriptor.HearingSystemSupportedStatus)
					{
						case HearingSystemSupportedStatus.Unsupported:
							error = PairingFlowErrorEnum.FailedUnsupportedHIs;
							break;
						case HearingSystemSupportedStatus.OnlySupportedByOtherApp:
							error = PairingFlowErrorEnum.FailedOnlySupportedByOtherApp;
							break;
						case HearingSystemSupportedStatus.SuggestedApp:
							error = PairingFlowErrorEnum.SupportedBySuggestedApp;
							break;
						default:
							error = PairingFlowErrorEnum.FailedHIsDisconnected;
							break;
					}

					RaiseError(error);
					break;

				case ConnectionManagerDiscoverIdleStatus.ProtocolError:
					RaiseError(PairingFlowErrorEnum.FailedUnexpectedError);
					break;

				case ConnectionManagerDiscoverIdleStatus.Timeout:
					RaiseError(PairingFlowErrorEnum.FailedTimeout);
					break;
			}
		}

		private async Task PerformErrorCheckAndReportIfFoundAsync()
		{
			var error = await PerformErrorCheckAsync();

			// OK means no problem was found, so nothing is raised and an earlier error is not
			// withdrawn; that is left to RaiseErrorCleared.
			if (error != PairingFlowErrorEnum.OK)
			{
				RaiseError(error);
			}
		}

		/// <summary>
		/// Invokes OnError synchronously on the calling thread; with no subscribers the error is
		/// only traced.
		/// </summary>
		public void RaiseError(PairingFlowErrorEnum error)
		{
			Logger.Trace($"RaiseError: {error}");
			OnError?.Invoke(this, error);
		}

		public void RaiseErrorCleared()
		{
			Logger.Trace($"RaiseErrorCleared");
			ErrorCleared?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Permission is checked before geolocation, so a device missing both reports
		/// LocationPermissionIsMissing. Null means both checks passed.
		/// </summary>
		private PairingFlowErrorEnum? PerformLocationErrorCheck()
		{
			//Location permissions, should only be requested if Android Version < API 31
			if (!_permissionManager.LocationPermissionIsGranted)
			{
				return PairingFlowErrorEnum.LocationPermissionIsMissing;
			}
			if (!_locationManager.IsGeolocationEnabled)
			{
				return PairingFlowErrorEnum.GeolocationIsDisabled;
			}
			return null;
		}

		/// <summary>
		/// Checks run in a fixed order and the first failure wins: off-device gives OK, then
		/// location on Android below 12, then authorization on iOS and Android 12 or above, then
		/// Bluetooth off. For example, Android 11 with location permission granted, geolocation off
		/// and Bluetooth off returns GeolocationIsDisabled. All work is synchronous and returned as
		/// a completed task.
		/// </summary>
		public Task<PairingFlowErrorEnum> PerformErrorCheckAsync()
		{
			if (!Platform.IsRunningOnDevice)
			{
				return Task.FromResult(PairingFlowErrorEnum.OK);
			}

			if (Platform.IsAndroid && !Platform.IsAndroid_12_OrAbove)
			{
				var error = PerformLocationErrorCheck();
				if (error != null)
				{
					return Task.FromResult(error.Value);
				}
			}

			var state = _bleManager.State;

			// Unknown is treated as unauthorized on these platforms, so a state that reports
			// Unknown never reaches the BluetoothIsOff check.
			if (Platform.IsIOS || Platform.IsAndroid_12_OrAbove)
			{
				//Bluetooth permissions
				if (state == BLEState.Unauthorized
					//iOS Simulators respond with Unknown when Bluetooth is disabled
					|| state == BLEState.Unknown)
				{
					return Task.FromResult(PairingFlowErrorEnum.BluetoothIsUnauthorized);
				}
			}

			//Bluetooth on
			if (_bleManager.State == BLEState.Off)
			{
				return Task.FromResult(PairingFlowErrorEnum.BluetoothIsOff);
			}

			return Task.FromResult(PairingFlowErrorEnum.OK);
		}

		~PairingFlowErrorReporter()
		{
			Dispose(false);
		}
		
		public void Dispose()
		{
			Dispose(true);
			// Suppress finalization.
			GC.SuppressFinalize(this);
		}
	
		/// <summary>
		/// Only an explicit Dispose detaches the handlers; the finalizer passes false and leaves
		/// them attached.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				Detach();
			}
		}
	}
}
