/*
 * Runs the capture state machine for the face detection view model. It reacts to capture state,
 * face framing and head-turn progress, writes the next CaptureState back through the view model,
 * and plays cues through a three-step feedback handler. The usual path is Framing → Framed when
 * the face is in position, then EarInPosition at a full turn, then EarDetection once the face
 * stands still. From PostCapture the flow returns to Framed when the head comes back near center,
 * or goes to AllEarsCaptured. An eight-second timer moves a stalled detection to
 * EarDetectionFailed, which resets the flow.
 */
using System;
using System.Threading.Tasks;
using Gandalf.FitPic.Classes;
using Gandalf.Extensions;
using CyveZo.App.Model.Helpers;

namespace Gandalf.FitPic.ViewModels.FaceDetection
{
    internal sealed class StateHandler : IDisposable
    {
        /// <summary>
        /// Seconds, applied through TimeSpan.FromSeconds.
        /// </summary>
        private const int EarDetectionTimeOut = 8;
        /// <summary>
        /// Three steps means three beep players in the feedback handler.
        /// </summary>
        private const int FeedbackSteps = 3;

        private readonly FitPicFaceDetectionViewModel _viewModel;
        private readonly FaceTrackingProgressFeedbackHandler _hapticFeedBackHandler;
        private readonly DelayedAction _earDetectionCanceller = new();

        /// <summary>
        /// The thresholds apply to absolute progress. Detection starts only at 1 but continues down
        /// to 0.85, so small wobbles near full turn do not cancel it. Example: abs 0.9 keeps
        /// EarDetection but cannot start it.
        /// </summary>
        private static bool FaceInFocusRange(float progressAbs) => progressAbs <= 0.2f;
        private static bool EarInPerfectFocus(float progressAbs) => progressAbs >= 1;
        private static bool EarInFocusRange(float progressAbs) => progressAbs >= 0.85f;

        private static CyveZo.App.Common.Logging.ILogger Logger => FitPicFaceDetectionViewModel.Logger;

        public StateHandler(FitPicFaceDetectionViewModel viewModel)
        {
            _viewModel = viewModel;
            _hapticFeedBackHandler = new FaceTrackingProgressFeedbackHandler(FeedbackSteps);
        }

        /// <summary>
        /// Goes through the view model setter, so notifications fire and UpdateCaptureState
        /// re-enters for the new state.
        /// </summary>
        private void ChangeCaptureState(CaptureState state) => _viewModel.CaptureState = state;

        internal void UpdateCaptureState(CaptureState captureState, float progress)
        {
            switch (captureState)
            {
                case CaptureState.EarDetection:
                    Logger.Trace("New capture state: Ear in position and waiting for staying still");

                    // Fire-and-forget so the state change does not wait for playback, and
                    // vibration is always requested.
                    _hapticFeedBackHandler.PlayCameraCountdownAsync(_viewModel.Muted, true).FireAndForgetSafeAsync();
                    // Starts the timeout that fails detection if no capture arrives.
                    AbortEarDetectionAfterDelay().FireAndForgetSafeAsync();
                    break;
                case CaptureState.EarDetectionFailed:
                    Logger.Trace("New capture state: Ear detection failed");

                    _viewModel.ShowEarNotDetectedDialog();
                    _hapticFeedBackHandler.FailedFeedback(true);
                    // Reset puts the flow back to Framing after the dialog is shown.
                    _viewModel.ResetStates();
                    break;
                case CaptureState.PostCapture:
                    Logger.Trace("New capture state: Post process ear capture");

                    // Stops the pending timeout so a finished capture is not turned into a
                    // failure.
                    _earDetectionCanceller.Cancel();

                    _hapticFeedBackHandler.PlayCameraShutterAsync(_viewModel.Muted, true).FireAndForgetSafeAsync();

                    if (_viewModel.IsAllEarsCaptured())
                    {
                        // Nested state change: the AllEarsCaptured case runs before this call
                        // returns.
                        ChangeCaptureState(CaptureState.AllEarsCaptured);
                        break;
                    }

                    break;
                case CaptureState.AllEarsCaptured:
                    Logger.Trace("All paired sides are captured...");
                    _viewModel.TransitionToNextPage().FireAndForgetSafeAsync();
                    break;
            }
        }

        internal void UpdateFaceFramingState(FaceFramingState faceState)
        {
            var captureState = _viewModel.CaptureState;
            switch (faceState)
            {
                case FaceFramingState.InPosition:
                    // InPosition matters only while Framing, and later position reports are
                    // ignored here.
                    if (captureState == CaptureState.Framing)
                    {
                        Logger.Trace("New face framing state: Face is found and in position");
                        _hapticFeedBackHandler.FramedFeedback(true);
                        ChangeCaptureState(CaptureState.Framed);
                    }
                    break;
                case FaceFramingState.TooFar:
                case FaceFramingState.TooClose:
                case FaceFramingState.NoFaceDetected:
                    // Losing the face resets only from Framed. During EarInPosition or
                    // EarDetection these framing states do not reset here.
                    if (captureState == CaptureState.Framed)
                    {
                        Logger.Trace("New face framing state: Face is {0} during ear detection", faceState);
                        _viewModel.ResetStates();
                    }
                    break;
            }
        }

        internal void UpdateFaceProgress(CaptureState captureState, float progress)
        {
            var progressAbs = Math.Abs(progress);

            // Absolute progress makes both turn directions step through the same beeps, e.g. -0.7
            // → 0.7 × 3 = 2.1 → step 2.
            _hapticFeedBackHandler.UpdateProgressFeedback(progressAbs, _viewModel.Muted, true);

            switch (captureState)
            {
                case CaptureState.Framed when EarInPerfectFocus(progressAbs):
                    Logger.Trace("The head is turned enough to start ear detection waiting for camera to stay still");
                    ChangeCaptureState(CaptureState.EarInPosition);
                    break;
                case CaptureState.EarInPosition:
                case CaptureState.EarDetection:
                    if (EarInFocusRange(progressAbs) == false)
                    {
                        Logger.Trace("The head turned back too much to detect ear");
                        ChangeCaptureState(CaptureState.Framed);
                        break;
                    }

                    // Only EarInPosition advances. In EarDetection, staying in range just keeps
                    // waiting for the capture or timeout.
                    if (captureState == CaptureState.EarInPosition && _viewModel.IsFaceStandingStill)
                    {
                        Logger.Trace("Ear en position and camera is still");
                        ChangeCaptureState(CaptureState.EarDetection);
                        break;
                    }

                    break;
                case CaptureState.PostCapture:
                    // Near center means abs progress ≤ 0.2, e.g. 0.15 returns to Framed and
                    // notifies the last captured ear.
                    if (FaceInFocusRange(progressAbs))
                    {
                        _viewModel.NotifyLookingBackIntoCamera();
                        ChangeCaptureState(CaptureState.Framed);
                    }
                    break;
            }
        }

        private async Task AbortEarDetectionAfterDelay()
        {
            // Awaits cancelling any earlier pending timeout before scheduling a fresh one, so a
            // repeated EarDetection does not keep an older timer.
            await _earDetectionCanceller.CancelAsync();

            _earDetectionCanceller.ExecuteDelayed(TimeSpan.FromSeconds(EarDetectionTimeOut), () =>
            {
                var captureState = _viewModel.CaptureState;
                // Acts only if detection is still pending when the timer fires, so a reset or
                // completed capture is left untouched.
                if (captureState is not (CaptureState.EarInPosition or CaptureState.EarDetection)) return;
                Logger.Trace("Ear detection exceeded {0} seconds and will be cancelled", EarDetectionTimeOut);
                ChangeCaptureState(CaptureState.EarDetectionFailed);
            });
        }

        public void Dispose()
        {
            _earDetectionCanceller.Dispose();
            _hapticFeedBackHandler.Dispose();
        }
    }
}
