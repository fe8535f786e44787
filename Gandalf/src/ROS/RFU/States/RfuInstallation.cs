/*
 * Installs a firmware package on a hearing instrument, reboots the instruments, waits for them to
 * reconnect, can restore earlier data, and reports the outcome to the cloud. It is one state of a
 * state machine. Each async step ends by passing an event name to Model.Evaluate. The class is
 * also the progress sink for the install. Report turns phase changes into events and uses the
 * updatePhase field, which PrepareAsync and PerformPostInstallationReboot reset. The RFU cache
 * entry is saved when installation starts, and WriteCloudStatusToCloudAsync removes it once the
 * final outcome has been sent.
 */
using CyveZo.App.Cloud.Extensions;
using CyveZo.App.Cloud;
using CyveZo.App.Common.Logging;
using CyveZo.App.Common.Statemachine.Model;
using CyveZo.App.Common.Statemachine.Runtime;
using CyveZo.App.Common;
using CyveZo.App.Model.FirmwareUpdate;
using CyveZo.App.Model;
using CyveZo.App.Tracing;
using CyveZo.App.Tracking.Gandalf.Extensions;
using CyveZo.App.Tracking;
using CyveZo.XPlatform.CloudCommonData.Models;
using CyveZo.XPlatform.CloudCommonData;
using CyveZo.XPlatform.Ble.Contracts.Extensions;
using CyveZo.XPlatform.Ble.Contracts.Models;
using CyveZo.XPlatform.Common;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gandalf.ROS.Common;
using Newtonsoft.Json;

namespace Gandalf.ROS.RFU.States
{
    /// <summary>
    /// Passes itself to ApplyFirmwareUpdateAsync as the IProgress sink, so the firmware manager
    /// calls Report during the install.
    /// </summary>
    public sealed class RfuInstallation : AbstractRfuInstallation, IProgress<FirmwareUpdateProgress>
    {
        private static readonly ILogger logger = LogProvider.LogManager.GetLogger<RfuInstallation>();

        private readonly ITracer _tracer;
        private readonly ITracker _tracker;

        /// <summary>
        /// Holds the last phase seen. Report compares each incoming phase with this value, so each
        /// phase event fires once per change and not once per progress report.
        /// </summary>
        private FirmwareUpdateManagerFirmwareUpdatePhase updatePhase;

        public RfuInstallation(
            StateMachine<AbstractRfuInstallation> model, 
            AbstractRfuPageViewModel viewModel, 
            RfuFlow stateData,
            ITracker tracker) : base(model, viewModel, stateData)
        {
            _tracer = MvvmCross.Mvx.IoCProvider.Resolve<ITracer>();
            _tracker = tracker;
        }

        internal static bool SimulateRfuInstallation => false;

        public override async Task PrepareAsync()
        {
            _tracer.Log("RFU/DFU", "RfuInstallation.PrepareAsync start");
            logger.Trace("PrepareAsync entered");

            var mgr = MvvmCross.Mvx.IoCProvider.GetSingleton<IFirmwareUpdateManager>();

            await base.PrepareAsync();

            try
            {
                // Resets the phase before the transfer, so the first report in DistributingData
                // counts as a change and fires PreparingCompleted.
                updatePhase = FirmwareUpdateManagerFirmwareUpdatePhase.TransferringData;

                // InstallationStarted is set and the cache is saved before any data is sent. If
                // the install is cut off, the cache therefore still shows that it had begun.
                StateData.InstallationStarted = true;

                ROSCacheHelper.RfuCache.Save();

                await mgr.ApplyFirmwareUpdateAsync(CurrentPackage.HearingInstrument.HIID, CurrentPackage.UpdateData, this);

                await Task.Delay(2000); // Wait a bit to show the curtain with status

                // Reached only when ApplyFirmwareUpdateAsync returns without throwing, which makes
                // Succeeded the status that WriteCloudStatusToCloudAsync later reports.
                CloudStatus = RfuInstallationStatus.Succeeded;

                Model.Evaluate(this, "FinishingCompleted");
            }
            catch(FirmwareUpdateException fwEx)
            {
                await Task.Delay(200); // Allow the UI to catch up
                Error = fwEx;

                // The event name comes from the exception through the base class.
                // WriteCloudStatusToCloudAsync uses the same mapping to choose its tracking
                // reason.
                var eventName = GetEventNameFromException(fwEx);

                logger.Error(fwEx, "ApplyFirmwareUpdateAsync failed with FirmwareUpdateException, evaluating event '{0}'", eventName);
                Model.Evaluate(this, eventName);
            }
            catch (Exception ex)
            {
                await Task.Delay(200); // Allow the UI to catch up
                Error = ex;

                // Any exception that is not a FirmwareUpdateException always raises the generic
                // Fail event.
                var eventName = "Fail";
                logger.Trace(ex, "ApplyFirmwareUpdateAsync failed with general exception, evaluating event '{0}'", eventName);

                Model.Evaluate(this, eventName);
            }
        }

        /// <summary>
        /// Builds one cloud status record for a package. The type defaults to MainFirmware.
        /// WriteCloudStatusToCloudAsync uses it for the extra records that come before the final
        /// one.
        /// </summary>
        public static RemoteFirmwareUpdateDataModel CreateCloudUpdateModel(RemoteFirmwareUpdateInfo package, RFUStatus status, RemotePackageDataTypeRFU type = RemotePackageDataTypeRFU.MainFirmware)
        {
            return new RemoteFirmwareUpdateDataModel
            {
                RFUID = package.RfuId,
                Status = status,
                RFUType = type,
                HearingInstrument = package.HearingInstrument.ToHIDataModel()
            };
        }

        public override async Task PerformPostInstallationReboot()
        {
            logger.Trace("PerformPostInstallationReboot entered");

            await base.PerformPostInstallationReboot();

            try
            {
                var mgr = MvvmCross.Mvx.IoCProvider.GetSingleton<IFirmwareUpdateManager>();

                // Sets the phase before the reboot, so later progress reports are compared against
                // RebootingAttached and not against an install phase.
                updatePhase = FirmwareUpdateManagerFirmwareUpdatePhase.RebootingAttached;

                // When no reboot is needed, the method still yields briefly and raises the same
                // WatingForRebootFinished event.
                if (ShouldPerformPostInstallationReboot())
                {
                    await mgr.RebootHearingInstrumentsSimultaneouslyAsync();
                }
                else
                {
                    await Task.Delay(1); // For UI
                }

                Model.Evaluate(this, "WatingForRebootFinished");
            }
            catch (Exception ex)
            {
                await Task.Delay(1); // Allow the UI to catch up
                Error = ex;
                logger.Trace(ex, "RebootHearingInstrumentsSimultaneouslyAsync failed with exception");

                // A failed reboot is reported as SystemNotFullyConnected, not as Fail.
                Model.Evaluate(this, "SystemNotFullyConnected");
            }
        }

        /// <summary>
        /// This is async void, so the caller cannot await it or see its exceptions. It polls until
        /// the system is ready, waits five more seconds, and then raises SystemFullyConnected.
        /// </summary>
        public override async void HandleSystemNotFullyConnected()
        {
            base.HandleSystemNotFullyConnected();

            logger.Trace("HandleSystemNotFullyConnected: started");

            await WaitUntilFullyConnectedAndNotChargingAsync();
            
            // We need to ensure the HIs have had time to properly reinitialize before sending further commands to them
            await Task.Delay(5000);

            logger.Trace("HandleSystemNotFullyConnected: system is fully connected and not charging");

            Model.Evaluate(this, "SystemFullyConnected");
        }

        /// <summary>
        /// Checks once per second, with no timeout. It keeps waiting while any instrument is
        /// disconnected or charging, and logs both flags on every pass.
        /// </summary>
        private async Task WaitUntilFullyConnectedAndNotChargingAsync()
        {
            var hearingModel = MvvmCross.Mvx.IoCProvider.GetSingleton<IHearingModel>();

            while (true)
            {
                var isFullyConnected = hearingModel.CurrentHearingSystem.HearingSystemFullyConnected();
                var isCharging = hearingModel.CurrentHearingSystem.IsAnyHIsCharging();

                if (isFullyConnected && !isCharging)
                {
                    break;
                }

                logger.Trace("WaitUntilFullyConnectedAndNotChargingAsync: isFullyConnected = {0}, isCharging = {1}", isFullyConnected, isCharging);
                
                await Task.Delay(1000);
            }
        }

        public override async Task WriteCloudStatusToCloudAsync()
        {
            logger.Trace("WriteCloudStatusToCloudAsync entered");

            // An aborted install, or a low hearing instrument battery error when no
            // critical error occurred, sends nothing to the cloud. The entry stays in the cache
            // with InstallationStarted cleared so the update can be offered again.
            if (CloudStatus == RfuInstallationStatus.Aborted || (FirmwareUpdateError != null && FirmwareUpdateError.IdleStatus == FirmwareUpdateManagerFirmwareUpdateIdleStatus.HearingInstrumentBatteryLow && !CriticalErrorHasOccurred))
            {
                logger.Trace("Installation was aborted, but did not fail");

                StateData.InstallationStarted = false;
                // This flag is set in both branches of the condition above, including a plain
                // abort that had no battery error.
                StateData.InstallationAbortedFromBatteryFailure = true;

                ROSCacheHelper.RfuCache.Save();

                return;
            }

            // These defaults of MainFirmware and 502 are kept only for a CloudStatus value the
            // switch below does not handle.
            var type = RemotePackageDataTypeRFU.MainFirmware;
            var status = RFUStatus.RFUCode502;

            var statusUpdates = new List<RemoteFirmwareUpdateDataModel>();

            ICloudManager cm = await Singleton.Get<ICloudManager>();

            // NotStarted, InProgress and Failing throw, so this method must be called only after
            // an outcome is known. Aborted has already returned above.
            switch (CloudStatus)
            {
                case RfuInstallationStatus.NotStarted:
                    throw new InvalidOperationException("No cloud status to report: Installation has not started");

                case RfuInstallationStatus.InProgress:
                    throw new InvalidOperationException("No cloud status to report: Installation is ongoing");

                case RfuInstallationStatus.Failing:
                    throw new InvalidOperationException("No cloud status to report: Installation is failing");

                case RfuInstallationStatus.Succeeded:
                    status = RFUStatus.RFUCode504;
                    _tracker.RFUEvent().FirmwareUpdateInstalled("Success", "Success", "NoFail");
                    break;

                case RfuInstallationStatus.Recovered:
                    // For Recovered, the main package first gets its error record (506 for low
                    // battery, otherwise 505). It then gets a final 504 record with type
                    // RecoveryFirmware.
                    statusUpdates.Add(CreateCloudUpdateModel(CurrentPackage, GetCurrentErrorStatus()));
                    status = RFUStatus.RFUCode504;
                    type = RemotePackageDataTypeRFU.RecoveryFirmware;
                    _tracker.RFUEvent().FirmwareUpdateInstalled("Fail", "Fail", "RoolBack");
                    break;

                case RfuInstallationStatus.Failed:
                    // For Failed, a 505 RecoveryFirmware record goes first. The final record then
                    // carries the error status (505 or 506) with the MainFirmware type.
                    statusUpdates.Add(CreateCloudUpdateModel(CurrentPackage, RFUStatus.RFUCode505, RemotePackageDataTypeRFU.RecoveryFirmware));
                    if (FirmwareUpdateError != null)
                    {
                        string? reason = null;

                        // Turns the event name from the stored error into a tracking reason. Any
                        // name not listed becomes Unknown.
                        switch (GetEventNameFromException(FirmwareUpdateError))
                        {
                            case "BluetoothFail": reason = "Bluetooth"; break;
                            case "CertificateFail": reason = "Certificate"; break;
                            case "BatteryFail": reason = "HI Battery"; break;
                            default: reason = "Unknown"; break;
                        }
                        _tracker.RFUEvent().FirmwareUpdateInstalled("Fail", "Fail", reason);
                    }
                    else
                    {
                        _tracker.RFUEvent().FirmwareUpdateInstalled("Fail", "Fail", "Unknown");
                    }
                    status = GetCurrentErrorStatus();
                    break;
            }

            // This final record for the current package is always sent last among the current
            // package's entries, after any error record added above.
            statusUpdates.Add(
                new RemoteFirmwareUpdateDataModel
                {
                    RFUID = CurrentPackage.RfuId,
                    Status = status,
                    RFUType = type,
                    HearingInstrument = CurrentPackage.HearingInstrument.ToHIDataModel()
                });

            // When a failure happens and another package was queued, that package gets the same
            // pair of records. Example: low battery gives 505 Recovery, then 506 Main, for each
            // package.
            if (CloudStatus == RfuInstallationStatus.Failed && NextPackage != null)
            {
                statusUpdates.Add(CreateCloudUpdateModel(NextPackage, RFUStatus.RFUCode505, RemotePackageDataTypeRFU.RecoveryFirmware));
                statusUpdates.Add(new RemoteFirmwareUpdateDataModel
                {
                    RFUID = NextPackage.RfuId,
                    Status = status,
                    RFUType = type,
                    HearingInstrument = NextPackage.HearingInstrument.ToHIDataModel()
                });
            }

            // Records are sent one at a time in list order. If one call throws, the later records
            // are not sent and the cache entry is not removed.
            foreach (var rfuStatus in statusUpdates)
            {
                logger.Trace("RFU reporting status to cloud – {0}", new LogArgumentDeferred(() => JsonConvert.SerializeObject(rfuStatus)));

                await cm.RFU.UpdateRfuStatusAsync(rfuStatus, false);
            }

            // On success with a next package, the cache entry is kept. It is removed only for the
            // last package or a failed or recovered outcome, and only when IndexOf finds StateData
            // in the list.
            if (NextPackage == null || CloudStatus == RfuInstallationStatus.Failed || CloudStatus == RfuInstallationStatus.Recovered)
            {
                // This applies to the final package of the installation with the outcome of Success, Failed or Recovered

                var index = ROSCacheHelper.RfuCache.Items.IndexOf(StateData);

                if (index >= 0)
                {
                    ROSCacheHelper.RfuCache.Items.RemoveAt(index);
                    ROSCacheHelper.RfuCache.Save();
                }
            }

            logger.Trace("Installation finished");
        }

        /// <summary>
        /// Progress sink for the restore. Unlike Report, it ignores ShowProgress and never raises
        /// phase events, so a restore cannot fire PreparingCompleted or WritingCompleted.
        /// </summary>
        private class RestoreProgressReporter : IProgress<FirmwareUpdateProgress>
        {
            private readonly RfuInstallation installation;

            public RestoreProgressReporter(RfuInstallation installation)
            {
                this.installation = installation;
            }

            public void Report(FirmwareUpdateProgress value)
            {
                // The fraction is scaled to a percentage. Convert.ToInt32 rounds halves to even,
                // so 0.625 gives 62.5 and then 62.
                installation.DisplayProgress(Convert.ToInt32(value.PercentageCompleted * 100d), value.EstimatedTimeToComplete);
            }
        }

        public override async Task PrepareRollbackAsync()
        {
            logger.Trace("PrepareRollbackAsync entered");

            await base.PrepareRollbackAsync();

            try
            {
                var mgr = MvvmCross.Mvx.IoCProvider.GetSingleton<IFirmwareUpdateManager>();

                // Sends RestoreData instead of UpdateData through the same manager call that the
                // install uses.
                await mgr.ApplyFirmwareUpdateAsync(
                    CurrentPackage.HearingInstrument.HIID,
                    CurrentPackage.RestoreData,
                    new RestoreProgressReporter(this));

                // RestoreFailed records the restore result for the states that run after this
                // event. It is cleared on success and set in both catch blocks.
                RestoreFailed = false;

                logger.Trace("Restore completed, evaluating event {0}", "RestoreCompleted");
                Model.Evaluate(this, "RestoreCompleted");
            }
            catch (FirmwareUpdateException fwEx)
            {
                await Task.Delay(200); // Allow the UI to catch up
                Error = fwEx;

                RestoreFailed = true;

                var eventName = GetEventNameFromException(fwEx);

                logger.Error(fwEx, "ApplyFirmwareUpdateAsync with Restore data failed with FirmwareUpdateException, evaluating event '{0}'", eventName);
                Model.Evaluate(this, eventName);
            }
            catch (Exception ex)
            {
                await Task.Delay(200); // Allow the UI to catch up
                Error = ex;

                RestoreFailed = true;

                var eventName = "Fail";

                logger.Error(ex, "ApplyFirmwareUpdateAsync with Restore data failed with general exception, evaluating event '{0}'.", eventName);
                Model.Evaluate(this, eventName);
            }
        }

        /// <summary>
        /// Returns 506 only for a low battery error. Any other error, or no error at all, gives
        /// 505.
        /// </summary>
        private RFUStatus GetCurrentErrorStatus()
        {
            var status = FirmwareUpdateError != null && FirmwareUpdateError.IdleStatus == FirmwareUpdateManagerFirmwareUpdateIdleStatus.HearingInstrumentBatteryLow 
                ? RFUStatus.RFUCode506 
                : RFUStatus.RFUCode505;

            return status;
        }

        public void Report(FirmwareUpdateProgress value)
        {
            // When progress is hidden, both the display update and the phase-change events are
            // skipped.
            if (!ShowProgress)
            {
                return;
            }

            DisplayProgress(Convert.ToInt32(value.PercentageCompleted * 100d), value.EstimatedTimeToComplete);

            // Example: after a TransferringData reset, the first DistributingData report fires
            // PreparingCompleted. Further DistributingData reports fire nothing. WritingData then
            // fires WritingCompleted. Any other phase is only stored.
            if (value.Phase != updatePhase)
            {
                updatePhase = value.Phase;

                if (value.Phase == FirmwareUpdateManagerFirmwareUpdatePhase.DistributingData)
                {
                    Model.Evaluate(this, "PreparingCompleted");
                }

                else if (value.Phase == FirmwareUpdateManagerFirmwareUpdatePhase.WritingData)
                {
                    Model.Evaluate(this, "WritingCompleted");
                }
            }
        }
    }
}
