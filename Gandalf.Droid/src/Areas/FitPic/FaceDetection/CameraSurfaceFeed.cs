/*
 * Sets up the CameraX pipeline that feeds the face-detection screen: a live preview, a
 * low-resolution image analysis stream and a still-image capture use case, all bound to the front
 * camera. The ImageCapture use case is built in the constructor and exposed, so the same instance
 * can be handed to an analyzer that takes pictures while the camera runs. AttachAndStart asks for
 * the process camera provider and creates a single-thread executor for the analyzer. The binding
 * itself happens later, in a listener run on the main executor once the provider is ready.
 * Failures there are only logged.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Runtime;
using AndroidX.Camera.Core;
using AndroidX.Camera.Lifecycle;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using AndroidX.Lifecycle;
using Google.Common.Util.Concurrent;
using Java.Util.Concurrent;
using CyveZo.App.Common.Logging;
using System;
using Size = Android.Util.Size;

namespace Gandalf.Droid.Areas.FitPic.FaceDetection
{
    public class CameraSurfaceFeed 
    {
        /// <summary>
        /// Built once in the constructor and bound in StartCamera together with the preview and
        /// analysis use cases, so pictures taken through it come from the same camera session.
        /// </summary>
        public ImageCapture ImageCapture {get;}
        /// <summary>
        /// Executor on which the analyzer receives frames; the listener in StartCamera reads this
        /// field when it runs, not when it is registered.
        /// </summary>
        private IExecutorService _cameraExecutor;
        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<CameraSurfaceFeed>();

        public CameraSurfaceFeed()
        {
            // Width and height are both set to the display height, so a square target is asked
            // for; with a 2400-pixel-high display that is 2400 x 2400, which CameraX treats as a
            // target, not a guarantee.
            ImageCapture =new ImageCapture.Builder()
                .SetTargetResolution(new Size(Android.Content.Res.Resources.System.DisplayMetrics.HeightPixels, Android.Content.Res.Resources.System.DisplayMetrics.HeightPixels))
                .Build();
        }
        /// <summary>
        /// Caller supplies the lifecycle owner that controls when the camera runs, the surface the
        /// preview draws on, and the analyzer that gets frames.
        /// </summary>
        public void AttachAndStart(ILifecycleOwner lifecycleOwner, Preview.ISurfaceProvider surfaceProvider, ImageAnalysis.IAnalyzer analyzer)
        {
            StartCamera(lifecycleOwner, surfaceProvider, analyzer);
            _cameraExecutor = Executors.NewSingleThreadExecutor();
        }

        private void StartCamera(ILifecycleOwner lifecycleOwner,  Preview.ISurfaceProvider surfaceProvider, ImageAnalysis.IAnalyzer analyzer)
        {
            // The provider is obtained asynchronously; everything after this runs inside the
            // listener once the future completes.
            IListenableFuture cameraProviderFuture = ProcessCameraProvider.GetInstance(Application.Context);
            cameraProviderFuture.AddListener(new Java.Lang.Runnable(() =>
            {
                // Get() does not wait here, because the listener only runs after the future has
                // completed.
                var cameraProvider = (ProcessCameraProvider)cameraProviderFuture.Get() ;

                // Build up the preview use case
                Preview preview = new Preview.Builder().Build();
                preview.SetSurfaceProvider(surfaceProvider);

                //Build up the image analysis use case
                var imageAnalysis = new ImageAnalysis.Builder()
                    .SetTargetResolution(new Size(240,320))
                    .Build();
                // Analysis frames are requested at 240 x 320, which keeps per-frame work small;
                // the preview keeps its own default resolution.
                imageAnalysis.SetAnalyzer(_cameraExecutor, analyzer);

                // Select the front camera
                CameraSelector cameraSelector;

                // Only the front camera is accepted; with no front camera nothing is bound, so no
                // preview or frames ever arrive.
                if (cameraProvider.HasCamera(CameraSelector.DefaultFrontCamera))
                {
                    cameraSelector = CameraSelector.DefaultFrontCamera;
                }
                else
                {
                    // Reported through the logger on the main executor inside the listener, not to
                    // the caller of AttachAndStart.
                    Logger.Error(new Java.Lang.Exception("Camera not found"), "Camera not found");
                    // Leaves the listener without binding any use case.
                    return;
                }


                // Unbind use cases before rebinding
                try
                {
                    // Clears any earlier binding so a repeated AttachAndStart does not fail on use
                    // cases that are already bound.
                    cameraProvider.UnbindAll();

                    // Bind use cases to camera
                    cameraProvider.BindToLifecycle(lifecycleOwner, cameraSelector, preview, ImageCapture, imageAnalysis);
                }
                catch (Java.Lang.Exception exc)
                {
                    // A binding failure leaves the camera unbound.
                    Logger.Error(exc, "Use case binding failed");
                }

            }), ContextCompat.GetMainExecutor(Application.Context));
        }
    }
}
