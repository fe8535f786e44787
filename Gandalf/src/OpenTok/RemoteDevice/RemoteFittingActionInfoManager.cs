/*
 * Turns action-info signals from a remote fitting session into UI events and tracking calls.
 * MessageReceived deserializes each message and dispatches on its action type. A save start
 * launches a timed, cancellable progress animation. A save success or failure cancels that
 * animation, plays a quick catch-up to 100% on success, then raises SaveCompleted. Calibration
 * messages are forwarded with their ear side mapped to a hearing system configuration. The two
 * progress routines share _tokenSource and _progress, so a completion lines up with the animation
 * only if SaveStarted arrived first; Dispose cancels whatever animation is running.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Gandalf.OpenTok.SignalProtocol;
using MvvmCross;
using static CyveZo.App.Common.Logging.LogProvider;
using CyveZo.App.Model;
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.Gandalf.Events;
using CyveZo.XPlatform.Common;

namespace Gandalf.OpenTok.RemoteDevice
{
    public class RemoteFittingActionInfoManager : IDisposable
    {
        private static readonly CyveZo.App.Common.Logging.ILogger logger = LogManager.GetLogger<RemoteFittingActionInfoManager>();
        /// <summary>
        /// Created up front so that a completion or Dispose arriving before any SaveStarted cancels
        /// an unused source instead of dereferencing null.
        /// </summary>
        private CancellationTokenSource _tokenSource = new();
        /// <summary>
        /// Last step (0 to 99) shown by the timed animation; CompleteProgressAsync resumes from
        /// here, so it must be written before each progress event is raised.
        /// </summary>
        private int _progress;

        /// <summary>
        /// Resolved from the MvvmCross IoC container on every access rather than cached in a field.
        /// </summary>
        private static ITracker _tracker => Mvx.IoCProvider.Resolve<ITracker>();

        public class ActionInfoSaveProgressChangedEventArgs : EventArgs
        {
            /// <summary>
            /// Fraction between 0 and 1, computed as a step count divided by 100.
            /// </summary>
            public double Progress { get; set; }

            public ActionInfoSaveProgressChangedEventArgs(double progress)
            {
                Progress = progress;
            }
        }

        public class ActionInfoSaveCompletedEventArgs : EventArgs
        {
            public bool Success { get; set; }

            public ActionInfoSaveCompletedEventArgs(bool succes)
            {
                Success = succes;
            }
        }

        public class ActionInfoCalibrationStartedChangedEventArgs : EventArgs
        {
            public float StartValue { get; set; }
            public HearingSystemConfiguration HearingSystemConfiguration { get; set; }

            public ActionInfoCalibrationStartedChangedEventArgs(float startValue, HearingSystemConfiguration hearingSystemConfiguration)
            {
                StartValue = startValue;
                HearingSystemConfiguration = hearingSystemConfiguration;
            }
        }

        public class ActionInfoCalibrationInProgressChangedEventArgs : EventArgs
        {
            public float CalibrationProgress { get; set; }
            public HearingSystemConfiguration HearingSystemConfiguration { get; set; }

            public ActionInfoCalibrationInProgressChangedEventArgs(float calibrationProgress, HearingSystemConfiguration hearingSystemConfiguration)
            {
                CalibrationProgress = calibrationProgress;
                HearingSystemConfiguration = hearingSystemConfiguration;
            }
        }

        public class ActionInfoCalibrationEndedChangedEventArgs : EventArgs
        {
            public float EndValue { get; set; }
            public HearingSystemConfiguration HearingSystemConfiguration { get; set; }
            public bool Success { get; set; }

            public ActionInfoCalibrationEndedChangedEventArgs(float endValue, HearingSystemConfiguration hearingSystemConfiguration, bool success)
            {
                EndValue = endValue;
                HearingSystemConfiguration = hearingSystemConfiguration;
                Success = success;
            }
        }

        public delegate void ActionInfoSaveProgressChangedEventHandler(object source, ActionInfoSaveProgressChangedEventArgs e);

        public delegate void ActionInfoSaveCompletedEventHandler(object source, ActionInfoSaveCompletedEventArgs e);

        public delegate void ActionInfoCalibrationStartedChangedEventHandler(object source, ActionInfoCalibrationStartedChangedEventArgs e);

        public delegate void ActionInfoCalibrationEndedChangedEventHandler(object source, ActionInfoCalibrationEndedChangedEventArgs e);

        public delegate void ActionInfoCalibrationInProgressChangedEventHandler(object source, ActionInfoCalibrationInProgressChangedEventArgs e);

        public event ActionInfoSaveProgressChangedEventHandler SaveProgressChanged;
        public event ActionInfoSaveCompletedEventHandler SaveCompleted;
        public event ActionInfoCalibrationStartedChangedEventHandler CalibrationStartedChanged;
        public event ActionInfoCalibrationInProgressChangedEventHandler CalibrationInProgressChanged;
        public event ActionInfoCalibrationEndedChangedEventHandler CalibrationEndedChanged;

        /// <summary>
        /// Sets the number of hearing aids that was found to Live Assistance. If we go from hearing aide1 -> hearing aide2
        /// Then calc approximately of how many seconds should take to perform fitting. 
        /// Not required but in case we go from hearingaid1 to hearingaid2 then then UI progress runs twice.
        /// </summary>
        public int FoundDevicesCount { get; set; }

        /// <summary>
        /// The deserialized signal is cast directly, so a result of another type throws instead of
        /// being logged as undefined.
        /// </summary>
        public void MessageReceived(string message)
        {
            var remoteFittingSignal = (ActionInfoMessage)BaseSignalDeserializer.DeserializeSignal(DataChannel.ActionInfoMessage, message);

            if (remoteFittingSignal.MessageIsActionInfoType)
            {
                logger.Trace("Received ActionInfoMessage: {0}", remoteFittingSignal.Message);
                switch (remoteFittingSignal.MessageAsActionInfoType)
                {
                    case ActionInfoType.SaveStarted:
                        // A fresh source per save means a cancellation from an earlier save cannot
                        // stop the new animation.
                        _tokenSource = new CancellationTokenSource();
                        _tracker.GetEvent<ILiveAssistanceEvent>().FittingStarted();
                        // Not awaited, so MessageReceived returns at once while the progress loop
                        // keeps running on its own.
                        GenerateProgressEventsAsync(_tokenSource.Token);
                        break;
                    case ActionInfoType.SaveSucceeded:
                        // FittingEnded receives false here and true in the SaveFailed branch.
                        _tracker.GetEvent<ILiveAssistanceEvent>().FittingEnded(false);
                        ReportSaveCompletedAsync(true);
                        break;
                    case ActionInfoType.SaveFailed:
                        _tracker.GetEvent<ILiveAssistanceEvent>().FittingEnded(true);
                        ReportSaveCompletedAsync(false);
                        break;
                    case ActionInfoType.CalibrationStarted:
                        // EarSideToHearingSystemConfiguration runs before the event is raised, so
                        // an unmapped ear side throws and neither the event nor the tracking call
                        // happens.
                        CalibrationStartedChanged?.Invoke(this, new ActionInfoCalibrationStartedChangedEventArgs((float)remoteFittingSignal.Progress, EarSideToHearingSystemConfiguration(remoteFittingSignal.EarSide)));
                        _tracker.GetEvent<ILiveAssistanceEvent>().CalibrationStarted((float)remoteFittingSignal.Progress);
                        break;
                    case ActionInfoType.CalibrationInProgress:
                        CalibrationInProgressChanged?.Invoke(this, new ActionInfoCalibrationInProgressChangedEventArgs((float)remoteFittingSignal.Progress, EarSideToHearingSystemConfiguration(remoteFittingSignal.EarSide)));
                        _tracker.GetEvent<ILiveAssistanceEvent>().CalibrationInProgress((float)remoteFittingSignal.Progress);
                        break;
                    case ActionInfoType.CalibrationSucceeded:
                        CalibrationEndedChanged?.Invoke(this, new ActionInfoCalibrationEndedChangedEventArgs((float)remoteFittingSignal.Progress, EarSideToHearingSystemConfiguration(remoteFittingSignal.EarSide), true));
                        _tracker.GetEvent<ILiveAssistanceEvent>().CalibrationEnded(true);
                        break;
                    case ActionInfoType.CalibrationFailed:
                        CalibrationEndedChanged?.Invoke(this, new ActionInfoCalibrationEndedChangedEventArgs((float)remoteFittingSignal.Progress, EarSideToHearingSystemConfiguration(remoteFittingSignal.EarSide), false));
                        _tracker.GetEvent<ILiveAssistanceEvent>().CalibrationEnded(false);
                        break;
                    // Any other action type is ignored without logging.
                    default:
                        break;
                }
            }
            else
            {
                logger.Warn("Received undefined ActionInfoMessage: {0}", remoteFittingSignal.Message);
            }
        }

        /// <summary>
        /// Cancels first so the timed loop stops emitting before the catch-up starts. On failure
        /// the bar stays where the loop stopped and only SaveCompleted is raised.
        /// </summary>
        private async Task ReportSaveCompletedAsync(bool succes)
        {
            _tokenSource.Cancel();

            if (succes)
            {
                await CompleteProgressAsync();
            }

            SaveCompleted?.Invoke(this, new ActionInfoSaveCompletedEventArgs(succes));
        }

        /// <summary>
        /// With one device, tot is 34000 and waitInterval is 34000 / 99 = 343 ms by integer
        /// division, so the 100 steps from 0 to 99 take about 34.3 s. With exactly two devices,
        /// 68000 / 99 = 686 ms gives about 68.6 s. Any other count, including 0, uses the
        /// single-device duration.
        /// </summary>
        private async Task GenerateProgressEventsAsync(CancellationToken cancellationToken)
        {
            // We want the Live assistant progress bar to reach 100% within two minutes(Fed up 1 device), or 4 minutes (fed up 2 devices)
            //This is an approximation for the duration of the fitting process
            var from = 0;
            var maxValue = 99; // Save Success event should trigger it to 100%
            var oneHearingAidDuration = 34000;
            // Only a count of exactly 2 doubles the duration.
            var tot = FoundDevicesCount == 2 ? oneHearingAidDuration * 2 : oneHearingAidDuration;

            var waitInterval = tot / maxValue;

            for (var i = from; i <= maxValue; i++)
            {
                // Checked only before each step; the delay is not given the token, so a cancel
                // during a wait lets that wait finish, then the loop exits without emitting again.
                if (cancellationToken.IsCancellationRequested)
                {
                    break;
                }

                // Stored before raising the event so the catch-up resumes from the value the UI
                // last showed.
                _progress = i;
                SaveProgressChanged?.Invoke(this, new ActionInfoSaveProgressChangedEventArgs(_progress / 100d));
                await Task.Delay(waitInterval);
            }
        }

        /// <summary>
        /// Spreads the remaining steps over about 2 s, capped at 350 ms per step. For example, at
        /// _progress 40: progressLeft is 60 and 2000 / 60 = 33 ms, so the steps 40 to 100 give 61
        /// events, followed by a final wait of 700 - 33 = 667 ms. At _progress 99: 2000 / 1 is
        /// capped to 350, giving two events (0.99 and 1.0) and a final wait of 350 ms.
        /// </summary>
        private async Task CompleteProgressAsync()
        {
            var targetDurationWithoutDelay = 2000;
            var waitIntervalCap = 350;
            var lastWaitInterval = 700;
            var progressLeft = 100 - _progress;

            // Keeps the division below from dividing by zero or going negative.
            if (progressLeft <= 0)
            {
                return;
            }

            var waitInterval = targetDurationWithoutDelay / progressLeft;
            waitInterval = Math.Min(waitInterval, waitIntervalCap);

            // Starts at the current value, so the last shown step is re-emitted once before
            // climbing to 100.
            for (var i = _progress; i <= 100; i++)
            {
                SaveProgressChanged?.Invoke(this, new ActionInfoSaveProgressChangedEventArgs(i / 100f));
                await Task.Delay(waitInterval);
            }

            // Together with the final step's own delay, this keeps the completed bar on screen for
            // at least 700 ms before SaveCompleted is raised.
            await Task.Delay(Math.Max(lastWaitInterval - waitInterval, 0)); // This is to givethe user time to see that the process has completed
        }

        /// <summary>
        /// Only cancels the progress loop.
        /// </summary>
        public void Dispose()
        {
            _tokenSource?.Cancel();
        }

        /// <summary>
        /// Translates the signal's ear side into the configuration carried by the calibration
        /// events. Values outside the four listed cases throw NotImplementedException, which
        /// propagates out of MessageReceived.
        /// </summary>
        private HearingSystemConfiguration EarSideToHearingSystemConfiguration(EarSide earSide)
        {
            switch (earSide)
            {
                case EarSide.Left:
                    return HearingSystemConfiguration.LeftOnly;
                case EarSide.Right:
                    return HearingSystemConfiguration.RightOnly;
                case EarSide.Both:
                    return HearingSystemConfiguration.Binaural;
                case EarSide.None:
                    return HearingSystemConfiguration.NotFitted;
                default:
                    throw new NotImplementedException();
            }
        }
    }
}
