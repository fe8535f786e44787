// Stand-in for Google ML Kit face detection (Xamarin.Google.MLKit.Vision.*): no face model runs on this device, so detection tasks fail.
using System;
using Android.Gms.Tasks;
using Android.Graphics;
using Android.Media;
using Android.Runtime;

namespace Xamarin.Google.MLKit.Vision.Common
{
    [Register("com/google/mlkit/vision/common/InputImage")]
    public class InputImage : Java.Lang.Object
    {
        InputImage(int width, int height, int rotationDegrees, Image mediaImage, Bitmap bitmap)
        {
            Width = width;
            Height = height;
            RotationDegrees = rotationDegrees;
            MediaImage = mediaImage;
            Bitmap = bitmap;
        }

        public int Width { get; }
        public int Height { get; }
        public int RotationDegrees { get; }
        public Image MediaImage { get; }
        public Bitmap Bitmap { get; }

        /// <summary>
        /// Any rotation is accepted here, while the library throws IllegalArgumentException unless
        /// rotationDegrees is 0, 90, 180 or 270.
        /// </summary>
        public static InputImage FromMediaImage(Image image, int rotationDegrees) =>
            new InputImage(image.Width, image.Height, rotationDegrees, image, null);
    }
}

namespace Xamarin.Google.MLKit.Vision.Face
{
    using Xamarin.Google.MLKit.Vision.Common;

    [Register("com/google/mlkit/vision/face/Face")]
    public class Face : Java.Lang.Object
    {
        public Face(Rect boundingBox, float headEulerAngleX, float headEulerAngleY, float headEulerAngleZ)
        {
            BoundingBox = boundingBox;
            HeadEulerAngleX = headEulerAngleX;
            HeadEulerAngleY = headEulerAngleY;
            HeadEulerAngleZ = headEulerAngleZ;
        }

        public Rect BoundingBox { get; }
        public float HeadEulerAngleX { get; }
        public float HeadEulerAngleY { get; }
        public float HeadEulerAngleZ { get; }
    }

    [Register("com/google/mlkit/vision/face/FaceDetectorOptions")]
    public class FaceDetectorOptions : Java.Lang.Object
    {
        public const int PerformanceModeFast = 1;
        public const int PerformanceModeAccurate = 2;
        public const int LandmarkModeNone = 1;
        public const int LandmarkModeAll = 2;
        public const int ClassificationModeNone = 1;
        public const int ClassificationModeAll = 2;
        public const int ContourModeNone = 1;
        public const int ContourModeAll = 2;

        FaceDetectorOptions(Builder builder)
        {
            PerformanceMode = builder.PerformanceMode;
            LandmarkMode = builder.LandmarkMode;
            ClassificationMode = builder.ClassificationMode;
            ContourMode = builder.ContourMode;
            MinFaceSize = builder.MinFaceSize;
        }

        public int PerformanceMode { get; }
        public int LandmarkMode { get; }
        public int ClassificationMode { get; }
        public int ContourMode { get; }
        public float MinFaceSize { get; }

        public class Builder : Java.Lang.Object
        {
            internal int PerformanceMode = PerformanceModeFast;
            internal int LandmarkMode = LandmarkModeNone;
            internal int ClassificationMode = ClassificationModeNone;
            internal int ContourMode = ContourModeNone;
            internal float MinFaceSize = 0.1f;

            public Builder SetPerformanceMode(int mode) { PerformanceMode = mode; return this; }
            public Builder SetLandmarkMode(int mode) { LandmarkMode = mode; return this; }
            public Builder SetClassificationMode(int mode) { ClassificationMode = mode; return this; }
            public Builder SetContourMode(int mode) { ContourMode = mode; return this; }
            public Builder SetMinFaceSize(float size) { MinFaceSize = size; return this; }
            public FaceDetectorOptions Build() => new FaceDetectorOptions(this);
        }
    }

    public interface IFaceDetector : IJavaObject
    {
        Task Process(InputImage image);
        void Close();
    }

    [Register("com/google/mlkit/vision/face/FaceDetection")]
    public sealed class FaceDetection : Java.Lang.Object
    {
        public static IFaceDetector GetClient() => new Detector(new FaceDetectorOptions.Builder().Build());
        public static IFaceDetector GetClient(FaceDetectorOptions options) => new Detector(options);

        sealed class Detector : Java.Lang.Object, IFaceDetector
        {
            /// <summary>
            /// The options are stored but never read, since every Process call fails whatever they
            /// hold.
            /// </summary>
            readonly FaceDetectorOptions options;
            bool closed;

            public Detector(FaceDetectorOptions options) { this.options = options; }

            public Task Process(InputImage image)
            {
                var source = new TaskCompletionSource();
                if (closed)
                {
                    source.SetException(new Java.Lang.IllegalStateException("This detector is already closed!"));
                }
                else
                {
                    source.SetException(new Java.Lang.Exception("The face detection model is not available on this device."));
                }
                return source.Task;
            }

            public void Close() => closed = true;
        }
    }
}
