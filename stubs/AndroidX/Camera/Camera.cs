// Stand-in for AndroidX CameraX (AndroidX.Camera.*): the use cases are kept and bound to a lifecycle; the device's front camera delivers no frames, so no analysis runs and captures fail.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using AndroidX.Lifecycle;
using Google.Common.Util.Concurrent;
using Java.Util.Concurrent;

namespace AndroidX.Camera.Core
{
    public interface IImageInfo : IJavaObject
    {
        int RotationDegrees { get; }
        long Timestamp { get; }
    }

    public interface IImageProxy : IJavaObject
    {
        int Width { get; }
        int Height { get; }
        int Format { get; }
        IImageInfo ImageInfo { get; }
        Android.Media.Image Image { get; }
        IPlaneProxy[] GetPlanes();
        void Close();

        public interface IPlaneProxy : IJavaObject
        {
            Java.Nio.ByteBuffer Buffer { get; }
            int PixelStride { get; }
            int RowStride { get; }
        }
    }

    public interface ICamera : IJavaObject
    {
        CameraSelector CameraSelector { get; }
    }

    [Register("androidx/camera/core/CameraSelector")]
    public sealed class CameraSelector : Java.Lang.Object
    {
        public const int LensFacingFront = 0;

        public static CameraSelector DefaultFrontCamera { get; } = new CameraSelector(LensFacingFront);

        CameraSelector(int lensFacing) { LensFacing = lensFacing; }
        public int LensFacing { get; }
    }

    /// <summary>A camera use case, bound to at most one lifecycle at a time.</summary>
    [Register("androidx/camera/core/UseCase")]
    public abstract class UseCase : Java.Lang.Object
    {
        public ILifecycleOwner BoundTo { get; internal set; }
        public Size TargetResolution { get; protected set; }
    }

    [Register("androidx/camera/core/Preview")]
    public sealed class Preview : UseCase
    {
        Preview(Size resolution) { TargetResolution = resolution; }

        public ISurfaceProvider SurfaceProvider { get; private set; }

        /// <summary>
        /// Only stores the provider, so a provider set after binding never gets a surface request
        /// here, while CameraX sends a new request when the provider of a bound Preview changes.
        /// </summary>
        public void SetSurfaceProvider(ISurfaceProvider surfaceProvider) { SurfaceProvider = surfaceProvider; }

        public interface ISurfaceProvider : IJavaObject
        {
            void OnSurfaceRequested(SurfaceRequest request);
        }

        public sealed class Builder : Java.Lang.Object
        {
            Size resolution;
            public Builder SetTargetResolution(Size size) { resolution = size; return this; }
            public Preview Build() => new Preview(resolution);
        }
    }

    [Register("androidx/camera/core/SurfaceRequest")]
    public sealed class SurfaceRequest : Java.Lang.Object
    {
        internal SurfaceRequest(Size resolution) { Resolution = resolution; }
        public Size Resolution { get; }
    }

    [Register("androidx/camera/core/ImageAnalysis")]
    public sealed class ImageAnalysis : UseCase
    {
        ImageAnalysis(Size resolution) { TargetResolution = resolution; }

        public IExecutor Executor { get; private set; }
        public IAnalyzer Analyzer { get; private set; }

        public void SetAnalyzer(IExecutor executor, IAnalyzer analyzer)
        {
            Executor = executor;
            Analyzer = analyzer;
        }

        public interface IAnalyzer : IJavaObject
        {
            void Analyze(IImageProxy image);
        }

        public sealed class Builder : Java.Lang.Object
        {
            Size resolution;
            public Builder SetTargetResolution(Size size) { resolution = size; return this; }
            public ImageAnalysis Build() => new ImageAnalysis(resolution);
        }
    }

    [Register("androidx/camera/core/ImageCaptureException")]
    public class ImageCaptureException : Java.Lang.Exception
    {
        /// <summary>
        /// The cause is dropped and Cause stays null here, unlike CameraX, which keeps it.
        /// </summary>
        public ImageCaptureException(int imageCaptureError, string message, Java.Lang.Throwable cause) : base(message)
        {
            ImageCaptureError = imageCaptureError;
        }

        public int ImageCaptureError { get; }
    }

    [Register("androidx/camera/core/ImageCapture")]
    public sealed class ImageCapture : UseCase
    {
        public const int ErrorUnknown = 0;
        public const int ErrorFileIo = 1;
        public const int ErrorCaptureFailed = 2;
        public const int ErrorCameraClosed = 3;
        public const int ErrorInvalidCamera = 4;

        ImageCapture(Size resolution) { TargetResolution = resolution; }

        /// <summary>Takes a picture; with no frame from the camera the capture fails, reported on the executor.</summary>
        public void TakePicture(IExecutor executor, OnImageCapturedCallback callback)
        {
            // An unbound use case reports ErrorCameraClosed here, where CameraX reports
            // ErrorInvalidCamera with this same message.
            var error = BoundTo == null
                ? new ImageCaptureException(ErrorCameraClosed, "Not bound to a valid Camera [" + this + "]", null)
                : new ImageCaptureException(ErrorCaptureFailed, "The camera delivered no frame to capture.", null);
            executor.Execute(new Java.Lang.Runnable(() => callback.OnError(error)));
        }

        public abstract class OnImageCapturedCallback : Java.Lang.Object
        {
            public virtual void OnCaptureSuccess(IImageProxy image) => image.Close();
            public virtual void OnError(ImageCaptureException exception) { }
        }

        public sealed class Builder : Java.Lang.Object
        {
            Size resolution;
            public Builder SetTargetResolution(Size size) { resolution = size; return this; }
            public ImageCapture Build() => new ImageCapture(resolution);
        }
    }
}

namespace AndroidX.Camera.Lifecycle
{
    using AndroidX.Camera.Core;

    /// <summary>The cameras of this device (one front camera) and the use cases bound to them.</summary>
    [Register("androidx/camera/lifecycle/ProcessCameraProvider")]
    public sealed class ProcessCameraProvider : Java.Lang.Object
    {
        static readonly ProcessCameraProvider instance = new ProcessCameraProvider();
        readonly List<UseCase> bound = new List<UseCase>();

        ProcessCameraProvider() { }

        /// <summary>
        /// The future is already complete when returned, while CameraX completes it only once its
        /// initialisation has finished.
        /// </summary>
        public static IListenableFuture GetInstance(Context context) => new ImmediateFuture(instance);

        /// <summary>
        /// Only the DefaultFrontCamera instance itself resolves here, while CameraX accepts any
        /// selector that matches a camera on the device.
        /// </summary>
        public bool HasCamera(CameraSelector cameraSelector) => cameraSelector == CameraSelector.DefaultFrontCamera;

        public ICamera BindToLifecycle(ILifecycleOwner lifecycleOwner, CameraSelector cameraSelector, params UseCase[] useCases)
        {
            if (!HasCamera(cameraSelector))
            {
                throw new Java.Lang.IllegalArgumentException("Provided camera selector unable to resolve a camera for the given use case");
            }
            foreach (var useCase in useCases)
            {
                if (useCase.BoundTo != null && useCase.BoundTo != lifecycleOwner)
                {
                    throw new Java.Lang.IllegalStateException("Use case " + useCase + " already bound to a different lifecycle.");
                }
                useCase.BoundTo = lifecycleOwner;
                if (!bound.Contains(useCase))
                {
                    bound.Add(useCase);
                }
                if (useCase is Preview preview)
                {
                    preview.SurfaceProvider?.OnSurfaceRequested(new SurfaceRequest(preview.TargetResolution));
                }
            }
            return new Camera(cameraSelector);
        }

        public void UnbindAll()
        {
            foreach (var useCase in bound)
            {
                useCase.BoundTo = null;
            }
            bound.Clear();
        }

        sealed class Camera : Java.Lang.Object, ICamera
        {
            public Camera(CameraSelector selector) { CameraSelector = selector; }
            public CameraSelector CameraSelector { get; }
        }

        sealed class ImmediateFuture : Java.Lang.Object, IListenableFuture
        {
            readonly Java.Lang.Object value;
            public ImmediateFuture(Java.Lang.Object value) { this.value = value; }
            public void AddListener(Java.Lang.IRunnable listener, IExecutor executor) => executor.Execute(listener);
            public Java.Lang.Object Get() => value;
            public bool IsDone => true;
            public bool IsCancelled => false;
            public bool Cancel(bool mayInterruptIfRunning) => false;
        }
    }
}

namespace AndroidX.Camera.View
{
    using AndroidX.Camera.Core;

    /// <summary>Shows the camera preview; it hands out the surface provider the Preview use case asks.</summary>
    [Register("androidx/camera/view/PreviewView")]
    public class PreviewView : Android.Widget.FrameLayout
    {
        public PreviewView(Context context) : base(context) { SurfaceProvider = new Provider(); }
        public PreviewView(Context context, IAttributeSet attrs) : base(context, attrs) { SurfaceProvider = new Provider(); }

        public Preview.ISurfaceProvider SurfaceProvider { get; }

        sealed class Provider : Java.Lang.Object, Preview.ISurfaceProvider
        {
            public SurfaceRequest LastRequest { get; private set; }
            /// <summary>
            /// The request is only recorded and no surface is ever provided for it, so nothing is
            /// shown, unlike CameraX's PreviewView.
            /// </summary>
            public void OnSurfaceRequested(SurfaceRequest request) => LastRequest = request;
        }
    }
}
