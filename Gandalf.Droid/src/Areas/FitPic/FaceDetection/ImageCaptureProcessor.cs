/*
 * Receives one CameraX capture, copies the bytes from the first image plane and rotates them
 * upright if needed. The result goes to the callback as bytes, or as an exception on error.
 */
using System;
using Android.Graphics;
using Gandalf.Droid.Helpers.Graphics;
using AndroidX.Camera.Core;
using Java.Nio;

namespace Gandalf.Droid.Areas.FitPic.FaceDetection
{
    public class ImageCaptureProcessor : ImageCapture.OnImageCapturedCallback
    {
        internal delegate void ImageCaptureResultCallback (bool success, byte[] imageBytes, ImageCaptureException exception);

        private readonly ImageCaptureResultCallback _callback;

        internal ImageCaptureProcessor (ImageCaptureResultCallback callback)
        { 
            _callback = callback;
        }

        public override void OnError (ImageCaptureException e)
        {
            _callback?.Invoke(false, null, e);
        }

        public override void OnCaptureSuccess (IImageProxy imageProxy) 
        {
            var image = GetImageBytes(imageProxy);

            // The callback runs before the proxy is closed. The bytes have already been copied
            // into a managed array by then.
            _callback?.Invoke(true, image, null);

            base.OnCaptureSuccess(imageProxy);

            imageProxy.Close();
        }

        private static byte[] GetImageBytes(IImageProxy imageProxy)
        {
            var buffer = imageProxy.GetPlanes()[0].Buffer;
            // Rewinding reads from the start whatever the buffer's position, and the whole
            // capacity is copied.
            buffer.Rewind();

            byte [] bytes = new byte[buffer.Capacity()];
            buffer.Get(bytes);

            // With no rotation the raw bytes are returned. Otherwise the bytes are decoded,
            // rotated and encoded again.
            if (imageProxy.ImageInfo.RotationDegrees == 0) return bytes;
            var bitmap = DroidGraphicsHelper.RotateBitmap(BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length), imageProxy.ImageInfo.RotationDegrees);
            return DroidGraphicsHelper.BitmapToByteArray(bitmap);
        }
    }
}
