/*
 * Turns each face detection result into view model state: camera availability, whether the face is
 * still, head-turn progress and a framing state. Framing is decided by checks in a fixed order,
 * and the first one that fails sets the state. Two ShakeDetectors sample the face centre's X and Y
 * on every frame that has a face. The focus point set by the caller is the target the centre is
 * compared with.
 */
using System;
using System.Drawing;
using System.Linq;
using Gandalf.FitPic;
using Gandalf.FitPic.ViewModels.FaceDetection;
using CyveZo.App.Common.Logging;

namespace Gandalf.Droid.Areas.FitPic.FaceDetection
{
    internal class FaceResultProcessor
    {
        internal static readonly ILogger Logger = LogProvider.LogManager.GetLogger<FitPicFaceDetectionViewModel>();

        /// <summary>
        /// Bounds on FaceResult.Size, the face width as a fraction of the image width. A width of
        /// 0.3 is too far, 0.5 passes, and 0.8 is too close.
        /// </summary>
        private const float MinAllowedDistance = 0.37f;
        private const float MaxAllowedDistance = 0.75f;

        private const float MaxPitchAngle = 15F;
        private const float MaxRollAngle = 15F;

        /// <summary>
        /// A yaw of 50 degrees gives a head-turn progress of 1.
        /// </summary>
        private const double MinYawAngle = 50F;

        // We allow the face to a bit off center to give better user experience (this gives almost 80% of the screen).
        // Ideally, the value should be 0.5, giving 100% of the screen.
        private const float MaxFaceCenterOffset = 0.05F;

        private const int ShakeDetectorSize = 3;
        private const float ShakeDetectorThreshold = 0.015F;

        private readonly FitPicFaceDetectionViewModel _viewModel;

        /// <summary>
        /// Stays (0, 0) until SetNormalizedFocusPoint is called, so the centring check compares
        /// against the corner until then.
        /// </summary>
        private PointF _normalizedFocusPoint;

        // A face is said to be standing still when these are stable for the given amount of samples (ShakeDetectorSize)
        private readonly ShakeDetector[] _shakeDetectors;

        public FaceResultProcessor (FitPicFaceDetectionViewModel viewModel)
        {
            this._viewModel = viewModel;
            _shakeDetectors = new[]
            {
                new ShakeDetector(ShakeDetectorSize, ShakeDetectorThreshold),
                new ShakeDetector(ShakeDetectorSize, ShakeDetectorThreshold)
            };
        }

        public void SetNormalizedFocusPoint (PointF focus) {
            _normalizedFocusPoint = focus;
        }

        private void SetState (FaceFramingState state)
        {
            _viewModel.FaceFramingState = state;
        }

        public void OnFaceDetectionResult (bool detectorSuccess, FaceResult result)
        {
            // A failure only sets NoCameraAvailable and leaves the other state as it was. The next
            // success clears it.
            _viewModel.NoCameraAvailable = !detectorSuccess;
            if (!detectorSuccess) return;
            
            UpdateViewModelStateFromFaceResult(result);
        }

        private void UpdateViewModelStateFromFaceResult (FaceResult result)
        {
            // With no face, stillness and progress keep their last values.
            if (!result.HasFace)
            {
                SetState(FaceFramingState.NoFaceDetected);
                return;
            }

            // Sampled before the framing checks, so stillness and progress update even when the
            // face is out of position.
            _viewModel.IsFaceStandingStill = IsFaceStandingStill(result);
            _viewModel.FaceTrackingProgress = GetLookLeftRightEarDetectionProgress(result);

            // The first failing check wins: a face that is both too far and tilted reports TooFar.
            // Pitch and roll both map to Tilted.
            if (TooFarAway(result))
                SetState(FaceFramingState.TooFar);
            else if (TooClose(result))
                SetState(FaceFramingState.TooClose);
            else if (TooUpOrDown(result))
                SetState(FaceFramingState.Tilted);
            else if (TooRotated(result))
                SetState(FaceFramingState.Tilted);
            else if (TooFarFromCenter(result))
                SetState(FaceFramingState.NotCentered);
            else
                SetState(FaceFramingState.InPosition);
        }

        private bool IsFaceStandingStill (FaceResult result)
        {
            var center = result.Center();
            _shakeDetectors[0].Sample(center.X);
            _shakeDetectors[1].Sample(center.Y);

            // The face counts as still only when both the X and the Y detector approve their
            // samples.
            return _shakeDetectors.All(o => o.SamplesApproved);
        }

        /// <summary>
        /// The result is signed and not clamped. Yaw 25 gives 0.5 and -50 gives -1.
        /// </summary>
        private static float GetLookLeftRightEarDetectionProgress (FaceResult result)
        {
            // EulerY is angle in which head is looking left or right
            return (float)result.Face.HeadEulerAngleY / (float)MinYawAngle;
        }

        private bool TooFarFromCenter (FaceResult result)
        {
            var center = result.Center();

            // The centre is mirrored in X, so the focus point must be in the same mirrored,
            // normalized space. For example, centre (0.53, 0.5) against focus (0.5, 0.5) gives
            // offsets 0.03 and 0, so the face counts as centred.
            var offsetX = Math.Abs(center.X - _normalizedFocusPoint.X);
            var offsetY = Math.Abs(center.Y - _normalizedFocusPoint.Y);

            var xOff = offsetX > MaxFaceCenterOffset;
            var yOff = offsetY > MaxFaceCenterOffset;

            return xOff || yOff;
        }

        private static bool TooRotated (FaceResult result)
        {
            // Z is the roll angle (rotation from left shoulder to right shoulder)
            return Math.Abs(result.Face.HeadEulerAngleZ) > MaxRollAngle;
        }

        private static bool TooUpOrDown (FaceResult result)
        {
            // X is the pitch angle (rotation from head to shoulders)
            return Math.Abs(result.Face.HeadEulerAngleX) > MaxPitchAngle;
        }

        private static bool TooClose (FaceResult result)
        {
            // The comparison is strict, so a face exactly 0.75 of the width is not too close.
            return result.Size() > (MaxAllowedDistance);
        }

        private static bool TooFarAway (FaceResult result)
        {
            return result.Size() < (MinAllowedDistance);
        }
    }
}
