/*
 * Drives the ear-capture screen. Callers set face framing state, head-turn progress and a
 * standing-still flag, and the setters forward changes to a StateHandler, which advances
 * CaptureState and triggers sound and vibration, and to a TextStateHandler, which picks hint and
 * description text. Progress is clamped to -1..1, restricted to sides whose ear should be
 * detected. ResetStates returns everything to Framing. Initialize must run before any framing
 * change or reset, because it creates the text handler those paths call.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.FitPic.Interfaces;
using Gandalf.Features.FitVerification.Classes;
using Gandalf.FitPic.Models;
using Gandalf.FitPic.Utils;
using Gandalf.Helpers.Graphics;
using Gandalf.ViewModels;
using Gandalf.ViewModels.Common;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using CyveZo.App.Common.Extensions;

namespace Gandalf.FitPic.ViewModels.FaceDetection
{
    public abstract class FitPicFaceDetectionViewModel : BaseFitPicViewModel, IDisposable
    {
        /// <summary>
        /// Internal so StateHandler logs through the same logger.
        /// </summary>
        internal static readonly CyveZo.App.Common.Logging.ILogger Logger = CyveZo.App.Common.Logging.LogProvider.LogManager.GetLogger<FitPicFaceDetectionViewModel>();

        private readonly StateHandler _stateHandler;
        /// <summary>
        /// Assigned in Initialize rather than the constructor because it wraps Hint, which
        /// Initialize creates.
        /// </summary>
        private TextStateHandler _textStateHandler;

        private bool _isEarNotDetectedDialogOpen;
        private bool _muted;
        private bool _noCameraAvailable;
        private bool _environmentTooDark;
        private LabelViewModel? _hint;
        private TurnYourHeadAnimatorViewModel _turnYourHeadAnimator;
        private CaptureState _captureState;
        private FaceFramingState _faceFramingState;
        private float _faceTrackingProgress;

        public abstract FitType FitType { get; }
        public PelnoDor FaceTrackingProgressColor => PelnoDor.WhiteColor.WithAlpha(0.8f);
        public PelnoDor FaceTrackingFillColor => PelnoDor.BlackColor.WithAlpha(0.5f);
        public PelnoDor FaceTrackingStrokeColor => PelnoDor.WhiteColor;
        public string MuteButtonIcon => Muted ? "icon_mute_outlined_s" : "icon_volume_outlined_s";
        public FontStyle FaceTrackingFont => SharedThemeManager.LightTheme.FontStyles.FitPicTitle.Bolded();

        /// <summary>
        /// Set by SetEarData and cleared once the head turns back to the camera, so only the most
        /// recent capture gets notified.
        /// </summary>
        private EarSide _lastCapturedEar = null!;
        public EarSide LeftEar { get; }
        public EarSide RightEar { get; }

        protected FitPicFaceDetectionViewModel(IMvxNavigationService navigationService, FenreVioPicManager fitPicManager, FenreVioPicHelperFunctions fitPicHelperFunctions, IEarDetection earDetection, IGraphicsHelper graphicsHelper) : base(navigationService, fitPicManager)
        {
            LeftEar = new EarSide(CyveZo.App.Model.HearingInstrumentSide.Left, fitPicHelperFunctions.LeftHearingInstrumentIsInUse);
            RightEar = new EarSide(CyveZo.App.Model.HearingInstrumentSide.Right, fitPicHelperFunctions.RightHearingInstrumentIsInUse);

            // Created before any property can change, since the CaptureState and progress setters
            // call into it.
            _stateHandler = new StateHandler(this);
            EarDetector = new EarDetector(this);
            TurnYourHeadAnimator = new TurnYourHeadAnimatorViewModel();
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            NavigationBarTitleLabel.Text = new StringsIds("FitPicFaceDetectionFitPicGuideNavigationBarTitle");
            PrimaryActionVisible = false;
            SecondaryActionVisible = false;

            MuteButtonCommand = new MvxCommand(() => { Muted = !Muted; });

            Hint = CreateHint(null, SharedThemeManager.LightTheme.FontStyles.FitPicRegularText);
            _textStateHandler = new TextStateHandler(this, Hint, Description);
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();

            // The screen is kept on only while this view is shown, and each appearance restarts
            // the flow from Framing.
            Microsoft.Maui.Devices.DeviceDisplay.KeepScreenOn = true;

            ResetStates();
        }

        public override void ViewDisappeared()
        {
            base.ViewDisappeared();

            Microsoft.Maui.Devices.DeviceDisplay.KeepScreenOn = false;
            Hint.Enabled = false;
        }

        public CaptureState CaptureState
        {
            get => _captureState;
            set
            {
                var currentState = _captureState;
                // The handler runs only on a real change, and it may set CaptureState again from
                // inside this call, e.g. PostCapture → AllEarsCaptured, re-entering this setter.
                if (SetProperty(ref _captureState, value))
                {
                    Logger.Trace("Capture state changed from {0} to {1}", currentState, value);
                    _stateHandler.UpdateCaptureState(CaptureState, FaceTrackingProgress);
                }
            }
        }

        public FaceFramingState FaceFramingState
        {
            get => _faceFramingState;
            set
            {
                var currentState = _faceFramingState;
                if (SetProperty(ref _faceFramingState, value))
                {
                    // The head-turn animation is updated only while at least one ear is still
                    // uncaptured.
                    if (!IsAllEarsCaptured())
                    {
                        _turnYourHeadAnimator.OnHeadMoving(FaceTrackingProgress, CaptureState, LeftEar.ShouldDetect, RightEar.ShouldDetect, LeftEar.IsCaptured, RightEar.IsCaptured);
                    }

                    Logger.Trace("Face framing state changed from {0} to {1}", currentState, value);
                    _stateHandler.UpdateFaceFramingState(FaceFramingState);
                    _textStateHandler.UpdateTexts();
                }
            }
        }

        public float FaceTrackingProgress
        {
            get => _faceTrackingProgress;
            set
            {
                // Until the face leaves Framing, any heading is forced to 0, so turning the head
                // cannot advance the flow early.
                var faceFramed = CaptureState != CaptureState.Framing;
                var faceHeading = faceFramed ? value : 0;

                // Example: with only the right ear to detect the range is 0..1, so -0.7 becomes 0
                // and 1.3 becomes 1.
                float leftEdge = LeftEar.ShouldDetect ? -1 : 0;
                float rightEdge = RightEar.ShouldDetect ? 1 : 0;

                var clampedValue = faceHeading.Clamp(leftEdge, rightEdge);
                if (SetProperty(ref _faceTrackingProgress, clampedValue) && !IsAllEarsCaptured())
                {
                    _turnYourHeadAnimator.OnHeadMoving(FaceTrackingProgress, CaptureState, LeftEar.ShouldDetect, RightEar.ShouldDetect, LeftEar.IsCaptured, RightEar.IsCaptured);
                }

                // Runs on every assignment, even an unchanged value, so the standing-still check
                // in StateHandler is re-evaluated each time progress is set.
                _stateHandler.UpdateFaceProgress(CaptureState, FaceTrackingProgress);
            }
        }

        public bool EnvironmentTooDark
        {
            get => _environmentTooDark;
            // Only a change to true resets the flow, and clearing the flag leaves the current
            // state in place.
            set => SetProperty(ref _environmentTooDark, value).OnTrue(() => { if (_environmentTooDark) ResetStates(); });
        }

        public LabelViewModel? Hint
        {
            get => _hint;
            private set => SetProperty(ref _hint, value);
        }

        public TurnYourHeadAnimatorViewModel TurnYourHeadAnimator
        {
            get => _turnYourHeadAnimator;
            private set => SetProperty(ref _turnYourHeadAnimator, value);
        }

        public bool Muted
        {
            get => _muted;
            set => SetProperty(ref _muted, value).OnTrue(() => RaisePropertyChanged(() => MuteButtonIcon));
        }

        public bool NoCameraAvailable
        {
            get => _noCameraAvailable;
            // A change in either direction resets the flow.
            set => SetProperty(ref _noCameraAvailable, value).OnTrue(ResetStates);
        }

        /// <summary>
        /// Read by StateHandler to move EarInPosition to EarDetection, and cleared by ResetStates.
        /// </summary>
        public bool IsFaceStandingStill { get; set; }

        public IMvxCommand MuteButtonCommand { get; private set; } = null!;

        public EarDetector EarDetector { get; }

        public bool IsAllEarsCaptured()
        {
            return LeftEar.IsCaptured && RightEar.IsCaptured;
        }

        /// <summary>
        /// Zero progress counts as the right side.
        /// </summary>
        public CyveZo.App.Model.HearingInstrumentSide CurrentEarSide => FaceTrackingProgress < 0
            ? CyveZo.App.Model.HearingInstrumentSide.Left
            : CyveZo.App.Model.HearingInstrumentSide.Right;

        /// <summary>
        /// Writes the backing fields directly so the setters' handler calls do not fire mid-reset,
        /// then notifies and refreshes each handler once with the final values. StateHandler itself
        /// calls this, e.g. after ear detection fails.
        /// </summary>
        internal void ResetStates()
        {
            Logger.Debug("Reset all face detection states");

            _faceFramingState = FaceFramingState.None;
            _captureState = CaptureState.Framing;
            _faceTrackingProgress = 0f;
            IsFaceStandingStill = false;

            RaisePropertyChanged(() => CaptureState);
            RaisePropertyChanged(() => FaceFramingState);
            RaisePropertyChanged(() => FaceTrackingProgress);

            RefreshStates();
        }

        private void RefreshStates()
        {
            _stateHandler.UpdateCaptureState(CaptureState, FaceTrackingProgress);
            _stateHandler.UpdateFaceProgress(CaptureState, FaceTrackingProgress);
            _stateHandler.UpdateFaceFramingState(FaceFramingState);

            _textStateHandler.UpdateTexts();
        }

        public void SetEarData(CyveZo.App.Model.HearingInstrumentSide side, byte[] croppedImageData)
        {
            // Any side other than Left maps to RightEar.
            var ear = side == CyveZo.App.Model.HearingInstrumentSide.Left ? LeftEar : RightEar;
            ear.ImageData = croppedImageData;
            _lastCapturedEar = ear;
        }

        public void NotifyLookingBackIntoCamera()
        {
            // Clearing the field makes a second call do nothing until the next capture.
            _lastCapturedEar?.NotifyLookingBack();
            _lastCapturedEar = null!;
        }

        public async Task TransitionToNextPage()
        {
            // Waits 1.5 seconds before raising the capture-complete event, and StateHandler starts
            // this fire-and-forget on AllEarsCaptured.
            await Task.Delay(TimeSpan.FromMilliseconds(1500));
            FitPicManager.FlowNavigationEvents.RaiseDidCompleteCapture();
        }

        protected override LabelViewModel CreateDescription(StringsIds? text, FontStyle fontStyle)
        {
            // The passed text is ignored, so the description always starts as
            // FitPicFaceDetectionDialog in bold.
            text = new StringsIds("FitPicFaceDetectionDialog");
            var normalDescriptionFont = fontStyle.Bolded();

            return base.CreateDescription(text, normalDescriptionFont);
        }

        private LabelViewModel CreateHint(StringsIds? text, FontStyle fontStyle)
        {
            return new LabelViewModel
            {
                Text = text ?? new StringsIds(),
                FontStyle = fontStyle,
                Enabled = false
            };
        }

        ~FitPicFaceDetectionViewModel()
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
            _stateHandler.Dispose();
        }

        internal void ShowEarNotDetectedDialog()
        {
            // The flag keeps repeated failures from stacking dialogs, and only the cancel button's
            // command clears it.
            if (_isEarNotDetectedDialogOpen) return;
            _isEarNotDetectedDialogOpen = true;

            var onCancel = new MvxCommand(() => _isEarNotDetectedDialogOpen = false);
            var buttons = new List<DialogButtonViewModel>
            {
                DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("ConsentPopupButtonCancel"), onCancel, true)
            };

            DialogViewModel.ShowDialog(
                new StringsIds("FitPicPopupEarNotDetectedTitle"),
                new StringsIds("FitPicPopupEarNotDetectedBody"),
                buttons,
                float.NaN,
                DialogPlacement.NotSet,
                null,
                false,
                null,
                true,
                GNOrientation.Vertical,
                UITestIDs.DialogBoxDeactivateFitGuide,
                null,
                false,
                false
            );
        }
    }
}
