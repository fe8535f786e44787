/*
 * Watches Bluetooth state and connection discovery state and reports pairing-flow errors. It
 * subscribes to both managers when constructed. On every state change it runs a check in the
 * background, and it raises OnError only when the check finds a problem. ErrorFlags chooses which
 * problems are checked. ErrorCleared is raised only when a caller invokes RaiseErrorCleared.
 * Dispose must be called explicitly to unsubscribe; the finalizer does not detach.
 */
using System;
using System.Threading.Tasks;
using Gandalf.Accessory.Pairing.Interfaces;
using Gandalf.Extensions;
using CyveZo.App.BLE;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;

namespace Gandalf.Accessory.Pairing.ErrorDetection
{
    public class AccessoryPairingFlowErrorReporter : IAccessoryPairingFlowErrorReporter, IDisposable
    {
        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<AccessoryPairingFlowErrorReporter>();

        private readonly IBLEManager _bleManager;

        private readonly IConnectionManager _connectionManager;

        private readonly IHearingModel _hearingModel;


        public AccessoryPairingFlowErrorReporter(IBLEManager bleManager, IConnectionManager connectionManager, IHearingModel hearingModel)
        {
            _bleManager = bleManager ?? throw new ArgumentNullException(nameof(bleManager));
            _connectionManager = connectionManager ?? throw new ArgumentNullException(nameof(connectionManager));
            _hearingModel = hearingModel ?? throw new ArgumentNullException(nameof(hearingModel));
            // Subscribing here means reports can start as soon as the object exists, so set
            // ErrorFlags early.
            Attach();
        }

        private void Attach()
        {
            _connectionManager.DiscoverStateChanged += ConnectionManager_DiscoverStateChanged;
            _bleManager.OnStateChanged += BleManager_OnStateChanged;
        }

        private void Detach()
        {
            _connectionManager.DiscoverStateChanged -= ConnectionManager_DiscoverStateChanged;
            _bleManager.OnStateChanged -= BleManager_OnStateChanged;
        }

        private void ConnectionManager_DiscoverStateChanged(ConnectionManagerDiscoverState discoverState, ConnectionManagerDiscoverIdleStatus discoverIdleStatus)
        {
            // The event arguments are ignored; every discovery change triggers a full check
            // without waiting for it.
            PerformErrorCheckAndReportIfFoundAsync().FireAndForgetSafeAsync();
        }

        private void BleManager_OnStateChanged(BLEState state)
        {
            PerformErrorCheckAndReportIfFoundAsync().FireAndForgetSafeAsync();
        }

        private async Task PerformErrorCheckAndReportIfFoundAsync()
        {
            AccessoryPairingFlowError error = await PerformErrorCheckAsync();

            // An OK result raises nothing, so a recovered state does not clear a shown error by
            // itself.
            if (error != AccessoryPairingFlowError.OK)
            {
                RaiseError(error);
            }
        }

        public AccessoryPairingFlowErrorReporterFlags ErrorFlags { get; set; }

        public event EventHandler<AccessoryPairingFlowError> OnError;

        public event EventHandler ErrorCleared;

        /// <summary>
        /// Checks run in a fixed order and the first match wins. With BLEOff and
        /// BLEPermissionDenied both set and the state PoweredOff, the result is BluetoothIsOff. The
        /// result is computed synchronously and wrapped in a completed task.
        /// </summary>
        public Task<AccessoryPairingFlowError> PerformErrorCheckAsync()
        {
            // When IsRunningOnDevice is false, no check runs and the result is always OK.
            if (!H.Mobile.Platform.IsRunningOnDevice)
            {
                return Task.FromResult(AccessoryPairingFlowError.OK);
            }

            if (ErrorFlags.HasFlag(AccessoryPairingFlowErrorReporterFlags.BLEOff) &&
                _bleManager.State == BLEState.PoweredOff)
            {
                return Task.FromResult(AccessoryPairingFlowError.BluetoothIsOff);
            }

            // Unsupported and Unauthorized are both reported as a missing permission.
            bool permissionNotGranted = ErrorFlags.HasFlag(AccessoryPairingFlowErrorReporterFlags.BLEPermissionDenied) &&
                                        (_bleManager.State == BLEState.Unsupported || _bleManager.State == BLEState.Unauthorized);

            if (permissionNotGranted)
            {
                return Task.FromResult(AccessoryPairingFlowError.BluetoothPermissionNotGiven);
            }

            // Reached only if the Bluetooth checks passed; it reads the current hearing system's
            // connection state.
            if (ErrorFlags.HasFlag(AccessoryPairingFlowErrorReporterFlags.HIsDisconnected) &&
                _hearingModel.CurrentHearingSystem.HearingSystemFullyConnected() == false)
            {
                return Task.FromResult(AccessoryPairingFlowError.FailedHIsDisconnected);
            }

            return Task.FromResult(AccessoryPairingFlowError.OK);
        }

        /// <summary>
        /// Same as Dispose, exposed through the reporter interface.
        /// </summary>
        public void DisposeReporter()
        {
            Dispose();
        }

        public void RaiseError(AccessoryPairingFlowError error)
        {
            Logger.Trace($"RaiseError: {error}");
            OnError?.Invoke(this, error);
        }

        public void RaiseErrorCleared()
        {
            Logger.Trace("RaiseErrorCleared");
            ErrorCleared?.Invoke(this, System.EventArgs.Empty);
        }

        #region IDisposable Support

        /// <summary>
        /// Dispose(false) does nothing, so a reporter that is never disposed stays subscribed to
        /// both managers.
        /// </summary>
        ~AccessoryPairingFlowErrorReporter()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribing stops further checks and reports from state changes.
                Detach();
            }
        }

        #endregion
    }
}
