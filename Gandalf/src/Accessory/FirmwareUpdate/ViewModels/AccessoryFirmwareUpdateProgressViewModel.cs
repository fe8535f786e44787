/*
 * Runs the firmware transfer on the device passed in as Parameter, then confirms it by scanning
 * for that device advertising the new version. Initialize starts StartFirmwareUpdate in the
 * background, which loads the package, parses its version, subscribes to the device's events and
 * starts the transfer. Progress events feed UpdateProgress. A successful completion starts a scan
 * of up to 120 seconds with simulated progress, and ScanFinished then decides by UUID and version.
 * Every ending goes through StopFirmwareUpdate, raises one result event on the flow events and
 * records the result with the tracker.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Gandalf.Accessory.FirmwareUpdate.Base;
using Gandalf.Accessory.FirmwareUpdate.Events;
using Gandalf.Accessory.FirmwareUpdate.Helpers;
using Gandalf.Accessory.FirmwareUpdate.Interfaces;
using Gandalf.Classes;
using Gandalf.Extensions;
using Gandalf.Helpers;
using Gandalf.ViewModels.Common;
using MvvmCross.Navigation;
using CyveZo.App.Accessory.Enums;
using CyveZo.App.Accessory.Scanning;
using CyveZo.App.BLE;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;
using CyveZo.App.Tracking;
using CyveZo.XPlatform.CommonDataFormatAPI.Models;
using CyveZo.XPlatform.Transform.Parsers;
using Tracking.Gandalf.Enums;
using Tracking.Gandalf.Events;

namespace Gandalf.Accessory.FirmwareUpdate.ViewModels
{
    public class AccessoryFirmwareUpdateProgressViewModel : BaseAccessoryFirmwareUpdateViewModel
    {
        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<AccessoryFirmwareUpdateProgressViewModel>();

        public PelnoDor ProgressColor => SharedThemeManager.LightTheme.Brand;

        public PelnoDor ProgressBorderColor => SharedThemeManager.LightTheme.BackgroundDialog3;

        private readonly IGNPresenter _presenter;
        private readonly ITracker _tracker;
        private readonly IAccessoryScanManager _accessoryScanManager;

        /// <summary>
        /// Times the current phase: it is started just before the transfer and restarted for the
        /// scan, and UpdateProgress treats null as zero seconds.
        /// </summary>
        private System.Diagnostics.Stopwatch _stopwatch;

        private const BleProtocol ProtocolToUse = BleProtocol.RFU;
        /// <summary>
        /// 120 seconds, used as the scan timeout, as the simulated progress duration and as the
        /// default remaining time during the scan.
        /// </summary>
        private const int ScanTimeInMilliseconds = 120 * 1000;
        /// <summary>
        /// Shown as the remaining time until progress passes 3 percent: 300 seconds falls in the
        /// plural band, which shows 5.
        /// </summary>
        private const int DefaultFirmwareUpgradeTimeMinutes = 5;

        /// <summary>
        /// Set when the device reports the end of the transfer, whether or not it succeeded; after
        /// that a disconnect no longer counts as failure.
        /// </summary>
        private bool firmwareUpdateCompleted = false;
        /// <summary>
        /// The version the device should advertise after the update; it stays 0.0 if the package
        /// version string does not parse, and it is never null.
        /// </summary>
        private Version _appFirmwareVersion = new Version();

        /// <summary>
        /// Times out after 120 seconds and is cancelled early once the expected device and version
        /// are seen.
        /// </summary>
        private CancellationTokenSource _scanCancellationToken;

        private LabelViewModel _estimatedTimeRemaining;
        public LabelViewModel EstimatedTimeRemaining
        {
            get => _estimatedTimeRemaining;
            private set => SetProperty(ref _estimatedTimeRemaining, value);
        }

        private LabelViewModel _progressStatus;
        public virtual LabelViewModel ProgressStatus
        {
            get => _progressStatus;
            set => SetProperty(ref _progressStatus, value);
        }

        private int _progress;
        /// <summary>
        /// Whole percent, truncated from the fraction given to UpdateProgress.
        /// </summary>
        public virtual int Progress
        {
            get => _progress;
            set => SetProperty(ref _progress, value);
        }

        public AccessoryFirmwareUpdateProgressViewModel(IMvxNavigationService navigationService, IGNPresenter presenter, 
                                                        IAccessoryFirmwareUpdateManager flowManager, ITracker tracker,
                                                        IAccessoryScanManager accessoryScanManager, IHearingModel hearingModel)
                                                        : base(navigationService, flowManager)
        {
            _tracker = tracker ?? throw new ArgumentNullException(nameof(tracker));
            _presenter = presenter ?? throw new ArgumentNullException(nameof(presenter));
            _ = hearingModel ?? throw new ArgumentNullException(nameof(hearingModel));
            _accessoryScanManager = accessoryScanManager ?? throw new ArgumentNullException(nameof(accessoryScanManager));
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            LeftNavigationBarActionVisible = false;
            RightNavigationBarActionVisible = false;

            Title.Text = new StringsIds("ConsentPopupTitlePleaseWait");
            Description.Text = new StringsIds("RemoteInstallationLabelInstallUpdate");

            EstimatedTimeRemaining = new LabelViewModel
            {
                FontStyle = SharedThemeManager.LightTheme.FontStyles.PairingFlowRegularText
            };

            ProgressStatus = new LabelViewModel
            {
                FontStyle = SharedThemeManager.LightTheme.FontStyles.PairingFlowRegularText
            };

            ImagePath = GetDeviceImage();

            // Not awaited, so Initialize returns while the transfer runs; exceptions inside are
            // caught there and reported as a failed update.
            StartFirmwareUpdate().FireAndForgetSafeAsync();
        }

        private async Task StartFirmwareUpdate()
        {
            try
            {
                Logger.Debug($"{nameof(StartFirmwareUpdate)} - Started");

                // Shows 0% and the 5 minute default before the stopwatch exists, since a null
                // stopwatch counts as zero elapsed.
                UpdateProgress(0, TimeSpan.FromMinutes(DefaultFirmwareUpgradeTimeMinutes));

                var firmwarePackage = FirmwareHelper.GetFirmwarePackage(Parameter.AccessoryType);
                // A missing or invalid package ends the flow as a failure before any device event
                // is subscribed.
                if (firmwarePackage == null || !firmwarePackage.IsRFUPackageDataValid())
                {
                    CompleteWithFailed("Failed to update firmware, no available firmware package");
                    return;
                }

                _appFirmwareVersion = DeviceFirmwareVersionParser.TryParseFirmwareVersionString(firmwarePackage.FirmwareData.FirmwareVersion, out var appFirmwareVersion)
                    ? appFirmwareVersion
                    : new Version();

                // Subscribing before the transfer starts means early progress, state or completion
                // events reach the handlers.
                Attach();

                _stopwatch = System.Diagnostics.Stopwatch.StartNew();
                // False is a failure right away; true leaves the outcome to the completion and
                // state handlers.
                if (!await Parameter.StartFirmwareUpdate(ProtocolToUse, firmwarePackage))
                {
                    CompleteWithFailed("Failed to update firmware, device firmware update task returned false");
                }
            }
            catch (Exception ex)
            {
                // The inner exception's message is used when there is one.
                CompleteWithFailed("Failed to update firmware, caught exception: {0}", ex.InnerException?.Message ?? ex.Message);
            }
        }

        /// <summary>
        /// Shared by every ending: it stops the timer, drops the device and scan subscriptions and
        /// tells the device to stop the update.
        /// </summary>
        private void StopFirmwareUpdate()
        {
            _stopwatch?.Stop();
            Detach();
            Parameter.StopFirmwareUpdate();
        }

        private void CompleteWithFailed(string message, params object[] parameters)
        {
            Logger.Debug(message, parameters);

            StopFirmwareUpdate();

            // False sends the flow manager to the failed screen, not to the error dialog.
            FlowManager.FlowNavigationEvents.RaiseFirmwareUpdateFailed(failedToConfirm: false);
            _tracker.GetEvent<IAccessoryFirmwareUpdateEvent>().AccessoryFirmwareUpdateResult(Parameter.AccessoryType, AccessoryPairingState.Failed);
        }

        private void CompleteWithConfirmFailed(string message, params object[] parameters)
        {
            Logger.Debug(message, parameters);

            StopFirmwareUpdate();

            // True makes the flow manager show the error dialog instead of the failed screen,
            // while the tracker still records Failed.
            FlowManager.FlowNavigationEvents.RaiseFirmwareUpdateFailed(failedToConfirm: true);
            _tracker.GetEvent<IAccessoryFirmwareUpdateEvent>().AccessoryFirmwareUpdateResult(Parameter.AccessoryType, AccessoryPairingState.Failed);
        }

        private void CompleteWithSuccess(string message, params object[] parameters)
        {
            Logger.Debug(message, parameters);

            StopFirmwareUpdate();

            FlowManager.FlowNavigationEvents.RaiseFirmwareUpdateSucceeded();
            _tracker.GetEvent<IAccessoryFirmwareUpdateEvent>().AccessoryFirmwareUpdateResult(Parameter.AccessoryType, AccessoryPairingState.Succeeded);
        }

        private async Task ConfirmFirmwareUpdate()
        {
            Logger.Debug($"{nameof(ConfirmFirmwareUpdate)} - Started");
            Description.Text = new StringsIds("RemoteInstallationLabelInstallUpdate2");
            await ScanForDevices();
        }

        /// <summary>
        /// Progress is a fraction: 0.25 gives Progress 25 and the label 25%. The total time is
        /// elapsed divided by progress, so 60 seconds at 0.25 gives 240 in all and 180 remaining.
        /// </summary>
        private void UpdateProgress(float progress, TimeSpan defaultEstimatedTimeRemaining)
        {
            Progress = (int)(progress * 100);
            ProgressStatus.Text = new StringsIds(UITestIDs.ConnectionProgress, progress.ToString("0%"));

            var elapsedTimeInSeconds = _stopwatch?.Elapsed.TotalSeconds ?? 0;
            var estimatedTimeInSeconds = elapsedTimeInSeconds / progress;
            // At or below 3 percent the default is used, which also covers progress 0, where the
            // division gives infinity or NaN.
            var estimatedTimeRemaining = progress > 0.03
                ? TimeSpan.FromSeconds(estimatedTimeInSeconds - elapsedTimeInSeconds)
                : defaultEstimatedTimeRemaining;

            // Below 60 and below 90 seconds pick fixed texts; from 90 on the minutes are rounded
            // up, so both 180 and 125 seconds show 3.
            EstimatedTimeRemaining.Text = estimatedTimeRemaining.TotalSeconds switch
            {
                < 60 => new StringsIds("RFUInstallationTimeRemainingSingularLessThan"),
                < 90 => new StringsIds("RFUInstallationTimeRemainingSingular"),
                _ => new StringsIds("RFUInstallationTimeRemainingPlural")
                    .Format(Math.Ceiling(estimatedTimeRemaining.TotalMinutes))
            };
        }

        private async Task ScanForDevices()
        {
            Logger.Debug($"{nameof(ScanForDevices)} - Started");

            // Restarting the stopwatch makes the remaining time follow the scan phase instead of
            // the transfer.
            _stopwatch = System.Diagnostics.Stopwatch.StartNew();
            StartProgressSimulator(ScanTimeInMilliseconds);

            _scanCancellationToken = new CancellationTokenSource(TimeSpan.FromMilliseconds(ScanTimeInMilliseconds));
            _accessoryScanManager.OnDeviceFound += AccessoryScanManager_OnDeviceFound;
            // Any scan already running is stopped before this one starts with the timed token and
            // without pairing confirmation.
            _accessoryScanManager.StopScanning();
            await _accessoryScanManager.StartScanning(_scanCancellationToken, withPairingConfirmation: false);

            // Runs whether the scan timed out or a match cancelled it; the found-devices list
            // decides the result.
            ScanFinished();
        }

        private void StartProgressSimulator(int durationInMilliseconds)
        {
            var duration = TimeSpan.FromMilliseconds(durationInMilliseconds);
            var progressSimulator = new ProgressSimulator(progress =>
                {
                    UpdateProgress(progress, defaultEstimatedTimeRemaining: duration);
                });
            progressSimulator.Start(1, duration);
        }

        /// <summary>
        /// Subscribes only to the device's events; the scan handler is added in ScanForDevices, and
        /// Detach removes both.
        /// </summary>
        private void Attach()
        {
            Parameter.OnDeviceStateChanged += Device_OnDeviceStateChanged;
            Parameter.FirmwareUpdateCompleted += Device_FirmwareUpdateCompleted;
            Parameter.FirmwareUpdateProgress += Device_FirmwareUpdateProgress;
        }

        private void Detach()
        {
            Parameter.OnDeviceStateChanged -= Device_OnDeviceStateChanged;
            Parameter.FirmwareUpdateCompleted -= Device_FirmwareUpdateCompleted;
            Parameter.FirmwareUpdateProgress -= Device_FirmwareUpdateProgress;

            _accessoryScanManager.OnDeviceFound -= AccessoryScanManager_OnDeviceFound;
        }

        private void Device_OnDeviceStateChanged(object sender, BLEDeviceState deviceState)
        {
            // Only a disconnect before completion and below 100 percent fails the update.
            if (!firmwareUpdateCompleted && Progress < 100 && deviceState == BLEDeviceState.DISCONNECTED)
            {
                CompleteWithFailed("Firmware updated failed with device state: {0}", deviceState);
            }
        }

        private void ScanFinished()
        {
            _accessoryScanManager.OnDeviceFound -= AccessoryScanManager_OnDeviceFound;

            // The first found device with this UUID decides; when none is found the value is null,
            // which does not equal the expected version, so it becomes a confirm failure.
            var foundDevice = _accessoryScanManager.FoundDevices
                .FirstOrDefault(x => x.Device.UUID == Parameter.UUID);

            if (foundDevice?.AdvertisementPackage.AccessoryFirmwareVersion == _appFirmwareVersion)
            {
                CompleteWithSuccess("Firmware update completed with SUCCESS");
            }
            else
            {
                CompleteWithConfirmFailed("Failed to verify installed firmware version on device");
            }
        }

        private void AccessoryScanManager_OnDeviceFound(object sender, ScanningDeviceEventArgs e)
        {
            // A matching UUID with any other version is ignored, so the scan runs on until the
            // timeout or a later advertisement.
            if (e.AccessoryScanItem.Device.UUID == Parameter.UUID 
            && e.AccessoryScanItem.AdvertisementPackage.AccessoryFirmwareVersion == _appFirmwareVersion)
            {
                // Unsubscribes first so later advertisements do not cancel again, then cancels the
                // token to end the scan early.
                _accessoryScanManager.OnDeviceFound -= AccessoryScanManager_OnDeviceFound;
                _scanCancellationToken.Cancel();
            }
        }

        private void Device_FirmwareUpdateProgress(object sender, float progress)
        {
            UpdateProgress(progress, TimeSpan.FromMinutes(DefaultFirmwareUpgradeTimeMinutes));
        }

        private void Device_FirmwareUpdateCompleted(object sender, bool success)
        {
            // Marks completion before branching, so a later disconnect is not a failure; success
            // moves on to verification in the background.
            firmwareUpdateCompleted = true;

            if (success)
            {
                ConfirmFirmwareUpdate().FireAndForgetSafeAsync();
            }
            else
            {
                CompleteWithFailed("Firmware update completed with ERROR");
            }
        }
    }
}
