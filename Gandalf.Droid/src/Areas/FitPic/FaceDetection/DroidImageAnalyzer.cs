/*
 * Runs the per-frame pipeline behind the face-detection screen and drives the view model's capture
 * flow. Each analysis frame passes a gate in InitializeProcessing, then a brightness check, then
 * asynchronous face detection. Depending on the view model's capture state, the frame ends there
 * or leads to a full still capture that is handed to ear detection. Only one frame is in flight at
 * a time: _isProcessing and _imageProxy hold it until CloseProcessing. Every path ends by closing
 * the held frame. CameraX does not deliver the next analysis frame until the current one is
 * closed, so a missed close stops the stream.
 */
using CyveZo.App.Common.Logging;
using CyveZo.TinyIoC;
using AndroidX.Camera.Core;
using AndroidX.Core.Content;
using Gandalf.FitPic.ViewModels.FaceDetection;
using System;
using System.Drawing;
using Gandalf.FitPic;

namespace Gandalf.Droid.Areas.FitPic.FaceDetection
{
    public class DroidImageAnalyzer : Java.Lang.Object, ImageAnalysis.IAnalyzer
    {
        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<DroidImageAnalyzer>();
        /// <summary>
        /// Passed to the luminosity analyzer as its averaging length.
        /// </summary>
        private const int LuminosityAverageLength = 10;
        /// <summary>
        /// Average luma values below this count as too dark; for example 75 is too dark, 80 is not.
        /// </summary>
        private const float LuminosityThreshold = 80f;
        private readonly FitPicFaceDetectionViewModel _viewModel;
        private readonly LuminosityAnalyzer _luminosityAnalyzer;
        private readonly FaceDetector _faceDetector;
        private readonly FaceResultProcessor _faceResultProcessor;
        private readonly ImageCapture _imageCapture;
        private readonly ImageCaptureProcessor _imageCaptureProcessor;
        /// <summary>
        /// True while a frame is being handled; it only returns to false in CloseProcessing.
        /// </summary>
        private bool _isProcessing;
        /// <summary>
        /// Frame currently being handled; CloseProcessing closes it and Dispose disposes it.
        /// </summary>
        private IImageProxy _imageProxy;

        public DroidImageAnalyzer(FitPicFaceDetectionViewModel viewModel, ImageCapture imageCapture) 
        {
            _viewModel = viewModel;
            _luminosityAnalyzer = new LuminosityAnalyzer(LuminosityAverageLength);
            _faceResultProcessor = new FaceResultProcessor(_viewModel);
            // Face detection reports back asynchronously through OnFaceResult, so the frame stays
            // open until that callback finishes the chain.
            _faceDetector = new FaceDetector(OnFaceResult);
            _imageCapture= imageCapture;
            // Still-capture results come back through OnCameraCaptureImageResult.
            _imageCaptureProcessor = new ImageCaptureProcessor(OnCameraCaptureImageResult);
        }

        public void SetNormalizedFocusPoint(PointF normalizedCenter)
        {
            _faceResultProcessor.SetNormalizedFocusPoint(normalizedCenter);
        }

        /// <summary>
        /// Frames rejected by the gate are closed at once, so CameraX can deliver the next one.
        /// </summary>
        public void Analyze(IImageProxy imageProxy)
        {
            if (!InitializeProcessing(imageProxy))
            {
                imageProxy.Close();
                return;
            }

            ProcessVideoImage(imageProxy);
        }


        private void ProcessVideoImage(IImageProxy imageProxy)
        {
 
            // A dark frame is closed here and is not sent to face detection.
            if (UpdateEnvironment(imageProxy))
            {
                CloseProcessing();
                return;
            }

            ProcessFace(imageProxy);
        }

        /// <summary>
        /// Returns true when the frame is too dark; the view model flag is also set, so the UI can
        /// react.
        /// </summary>
        private bool UpdateEnvironment(IImageProxy imageProxy)
        {

            var environmentTooDark = false;

            // Light is only checked in Framing or Framed; in every other state the too-dark
            // flag is cleared.
            if (_viewModel.CaptureState is 
                CaptureState.Framing or 
                CaptureState.Framed
                )
            {
                // Example: the analyzer reports 60, which is below 80, so the flag becomes true
                // and this frame ends early.
                environmentTooDark = _luminosityAnalyzer.AnalyzeAverageLuma(imageProxy) < LuminosityThreshold;
            }

            _viewModel.EnvironmentTooDark = environmentTooDark;
        
            return _viewModel.EnvironmentTooDark ;
        }

        
        private void ProcessFace(IImageProxy imageProxy)
        {
            var image = GetInputImage(imageProxy);
            _faceDetector.DetectFaces(image);
        }

        
        /// <summary>
        /// The result processor updates the view model first, so the capture state checked next
        /// already reflects this frame.
        /// </summary>
        private void OnFaceResult(bool success, FaceResult result)
        {
            _faceResultProcessor.OnFaceDetectionResult(success, result);
            ProceedWithPossibleEarDetection();
        }

        private void ProceedWithPossibleEarDetection()
        {
            // In EarDetection a still picture is taken and the analysis frame stays open until the
            // capture callback.
            if (_viewModel.CaptureState == CaptureState.EarDetection)
            {
                _imageCapture.TakePicture(ContextCompat.GetMainExecutor(Android.App.Application.Context), _imageCaptureProcessor);
            }
            else
            {
                CloseProcessing();
            }
        }

        /// <summary>
        /// On failure no ear detection runs, but the frame is still closed so analysis can
        /// continue.
        /// </summary>
        private void OnCameraCaptureImageResult(bool success, byte[] imageBytes, ImageCaptureException exception)
        {
            if (success)
            {
                _viewModel.EarDetector.RunEarDetection(imageBytes);    
            }
            CloseProcessing();         
        }
        
        /// <summary>
        /// Wraps the camera frame for ML Kit with its rotation, so faces are found in upright
        /// orientation.
        /// </summary>
        private global::Xamarin.Google.MLKit.Vision.Common.InputImage GetInputImage(IImageProxy imageProxy)
        {  
            return global::Xamarin.Google.MLKit.Vision.Common.InputImage.FromMediaImage(
                imageProxy.Image,
                imageProxy.ImageInfo.RotationDegrees
            );

        }
   
        /// <summary>
        /// Refuses a frame when ear detection has failed, when the ear detector is still busy, or
        /// when another frame is still open; otherwise it claims the single slot.
        /// </summary>
        private bool InitializeProcessing(IImageProxy inputImage)
        {
            if (_viewModel.CaptureState == CaptureState.EarDetectionFailed)
            {
                return false;
            }
            
            if (_viewModel.EarDetector.IsProcessing)
            {
                return false;
            }

            if (_isProcessing)
            {
                return false;
            }

            _isProcessing = true;
            _imageProxy = inputImage;
            return true;
        }

        /// <summary>
        /// Ends every accepted frame: closes it and reopens the gate for the next one.
        /// </summary>
        private void CloseProcessing()
        {
            _imageProxy.Close();
            _isProcessing = false;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Releases a frame still held when the analyzer is disposed.
            _imageProxy?.Dispose();
        }
    }
}
