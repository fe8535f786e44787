/*
 * Runs ML Kit face detection on camera frames and reports the largest face to a callback.
 * DetectFaces submits each frame with this object as success, failure and completion listener. On
 * success the widest face, which may be null, is wrapped with the upright image size in a
 * FaceResult. Failure reports false with no result. FaceResult gives the face's width as a
 * fraction of the image width and a normalized, horizontally mirrored centre.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Gms.Tasks;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Xamarin.Google.MLKit.Vision.Common;
using Xamarin.Google.MLKit.Vision.Face;
using CyveZo.App.Common.Logging;
using IOnSuccessListener = Android.Gms.Tasks.IOnSuccessListener;
using IOnFailureListener = Android.Gms.Tasks.IOnFailureListener;
using PointF = System.Drawing.PointF;

namespace Gandalf.Droid.Areas.FitPic.FaceDetection
{
    /// <summary>
    /// Extends Java.Lang.Object so the instance can be passed to the Java task listener API.
    /// </summary>
    public class FaceDetector : Java.Lang.Object, IOnSuccessListener, IOnFailureListener, IOnCompleteListener 
    {
        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<FaceDetector>();

        public delegate void OnFaceDetectionResult (bool detectorSuccess, FaceResult result);

        private readonly OnFaceDetectionResult _callback;
        private readonly IFaceDetector _client;

        /// <summary>
        /// Computed from the first frame only and reused. Later frames of another size or rotation
        /// keep that first value.
        /// </summary>
        private Size _imageSize;

        public FaceDetector(OnFaceDetectionResult callback)
        {
            _callback = callback;
            _client = CreateFaceDetectorClient();
        }

        private IFaceDetector CreateFaceDetectorClient()
        {
            // Fast mode with landmarks, classification and contours off. ML Kit skips faces
            // narrower than 15% of the image width.
            return Xamarin.Google.MLKit.Vision.Face.FaceDetection.GetClient(
                new FaceDetectorOptions.Builder()
                    .SetPerformanceMode(FaceDetectorOptions.PerformanceModeFast)
                    .SetLandmarkMode(FaceDetectorOptions.LandmarkModeNone)
                    .SetClassificationMode(FaceDetectorOptions.ClassificationModeNone)
                    .SetContourMode(FaceDetectorOptions.ContourModeNone)
                    .SetMinFaceSize(0.15f)
                    .Build());
        }

        internal void DetectFaces (InputImage image)
        {
            if (_imageSize == null) _imageSize = CalculateImageSize(image);

            _client
                .Process(image)
                .AddOnSuccessListener(this)
                .AddOnFailureListener(this)
                .AddOnCompleteListener(this);
        }

        private Size CalculateImageSize (InputImage inputImage)
        {
            // A 90° or 270° rotation swaps the sides. A 640x480 frame at 90° gives 90/90%2 = 1, so
            // the size is 480x640. At 180° it gives 0 and stays 640x480.
            return (inputImage.RotationDegrees / 90 % 2) == 0
                ? new Size(inputImage.Width, inputImage.Height)
                : new Size(inputImage.Height, inputImage.Width);
        }
        
        public void OnSuccess (Java.Lang.Object result)
        {
            // No faces leaves Face null, so HasFace is false.
            var faceResult = new FaceResult(GetMostDominantFace(ConvertToGenericFaceList(result)), _imageSize);
            _callback?.Invoke(true, faceResult);
        }

        public void OnFailure (Java.Lang.Exception e)
        {
            Logger.Error(e, "<---- Face detection failed.");
            _callback?.Invoke(false, null);
        }

        /// <summary>
        /// Nothing to do here. Success and failure already report to the callback.
        /// </summary>
        public void OnComplete (Android.Gms.Tasks.Task task)
        {
        }

        private static IEnumerable<Xamarin.Google.MLKit.Vision.Face.Face> ConvertToGenericFaceList (IJavaObject result)
        {
            // A result that is not a JavaList is treated as no faces.
            return (result as JavaList)?.OfType<Xamarin.Google.MLKit.Vision.Face.Face>().ToList() ??
                   new List<Xamarin.Google.MLKit.Vision.Face.Face>();
        }
        private static Xamarin.Google.MLKit.Vision.Face.Face GetMostDominantFace(IEnumerable<Xamarin.Google.MLKit.Vision.Face.Face> faces)
        {
            // The widest box counts as dominant. On a tie the earlier face is kept, because
            // OrderByDescending is stable.
            return faces.OrderByDescending(f => f.BoundingBox.Width()).FirstOrDefault();
        }
    }
    
    public class FaceResult
    {
        private Size _imageSize;

        public bool HasFace => Face != null;

        public Xamarin.Google.MLKit.Vision.Face.Face Face { get; }

        public FaceResult (Xamarin.Google.MLKit.Vision.Face.Face face, Size imageSize)
        {
            Face = face;
            _imageSize = imageSize;
        }

        public float Size ()
        {
            if (!HasFace) return 0F;

            // For example, a face 300 px wide in a 1000 px wide image gives 0.3.
            return (float) Face.BoundingBox.Width() / _imageSize.Width;
        }

        /// <summary>
        /// Gets the normalized center coordinates of a detected face
        /// </summary>
        /// <returns>PointF of type</returns>
        /// <remarks>
        /// We are returning a PointF rather than a Point because we want to interact the pixel location of a face
        /// rather than an the bounding box index value of a face. PointF will allow us to divide by decimal to get these desired values.
        /// </remarks>
        public PointF Center ()
        {
            // (-1, -1) signals that no face was found.
            if (!HasFace) return new PointF(-1F, -1F);

            var normalizedCoordinates = new PointF(Face.BoundingBox.ExactCenterX() / _imageSize.Width,
                Face.BoundingBox.ExactCenterY() / _imageSize.Height);

            // X is mirrored and Y is not. A box centre at 0.3 of the width becomes 0.7.
            return new PointF(1F - normalizedCoordinates.X, normalizedCoordinates.Y);
        }
    }
}
