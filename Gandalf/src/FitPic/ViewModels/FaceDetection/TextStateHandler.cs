/*
 * Chooses hint and description strings for the face detection screen from view model state. A
 * missing camera takes priority, then a too-dark environment, then the capture state. It writes
 * into label view models passed in, and the view model calls UpdateTexts after framing changes and
 * resets.
 */
using Gandalf.ViewModels.Common;
using Gandalf.Classes;

namespace Gandalf.FitPic.ViewModels.FaceDetection
{
    internal class TextStateHandler
    {
        private readonly FitPicFaceDetectionViewModel _viewModel;
        private readonly LabelViewModel? _hint;
        private readonly LabelViewModel _description;

        private StringsIds? DescriptionText
        {
            set => _description.Text = value;
        }

        /// <summary>
        /// Null hides the hint but keeps its old text. A different non-null text disables the
        /// label, swaps the text, then re-enables it. _hint must be non-null, because the !
        /// dereferences throw otherwise.
        /// </summary>
        private StringsIds? HintText
        {
            get => _hint?.Text;
            set
            {
                if (_hint?.Text != value)
                {
                    _hint!.Enabled = false;
                    if (value is not null)
                    {
                        _hint.Text = value;
                    }
                }
                _hint!.Enabled = value is not null;
            }
        }

        public TextStateHandler(FitPicFaceDetectionViewModel viewModel, LabelViewModel? hint, LabelViewModel description)
        {
            _viewModel = viewModel;
            _hint = hint;
            _description = description;
        }

        internal void UpdateTexts()
        {
            if (_viewModel.NoCameraAvailable)
            {
                HintText = new StringsIds(null, "No face camera available");
                DescriptionText = new StringsIds(null, "Your phone does not support this feature");
                return;
            }

            if (_viewModel.EnvironmentTooDark)
            {
                HintText = new StringsIds("FitPicErrorFaceTooDark");
                DescriptionText = new StringsIds("FitPicFaceDetectionDialogTooDark");
                return;
            }

            var captureState = _viewModel.CaptureState;
            // States not listed, such as EarDetection or PostCapture, leave both texts unchanged.
            switch (captureState)
            {
                case CaptureState.Framing:
                    HintText = _viewModel.FaceFramingState switch
                    {
                        FaceFramingState.TooFar => new StringsIds("FitPicErrorFaceMoveCloser"),
                        FaceFramingState.TooClose => new StringsIds("FitPicErrorFaceMoveBack"),
                        FaceFramingState.NotCentered or FaceFramingState.Tilted or FaceFramingState.NoFaceDetected => new StringsIds("FitPicErrorFaceNotDetected"),
                        _ => null
                    };
                    if (HintText == null) break;
                    DescriptionText = new StringsIds("FitPicFaceDetectionDialogNoFace");
                    break;
                case CaptureState.Framed:
                    HintText = new StringsIds("FitPicFaceDetectionTurnHead");
                    DescriptionText = new StringsIds("FitPicFaceDetectionDialog");
                    break;
                case CaptureState.EarDetectionFailed:
                    // After a failure the hint is hidden and the description shows the
                    // ear-not-detected body text.
                    HintText = null;
                    DescriptionText = new StringsIds("FitPicPopupEarNotDetectedBody");
                    break;
            }
        }
    }
}
