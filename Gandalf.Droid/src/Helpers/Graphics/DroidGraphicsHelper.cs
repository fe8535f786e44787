/*
 * Android image work for the shared graphics helper: decoding bytes into Bitmaps, cropping by
 * normalized boxes, stretching, rotating and re-encoding as JPEG. GetCroppedImage chains the
 * inherited box helpers into CropImage. ImageToBitmap converts a YUV_420_888 Image to RGB through
 * an NV21 array. GetBitmapAsByteBuffer flattens a bitmap into normalized RGB floats. Apart from a
 * logger, no state is kept.
 */
using Java.Nio;
using Java.Util;
using Gandalf.Helpers.Graphics;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CyveZo.App.Common.Logging;
using Android.Graphics;
using Android.Media;
using static Android.Media.Image;

namespace Gandalf.Droid.Helpers.Graphics;

public class DroidGraphicsHelper : CoreGraphicsHelper
{
    private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<DroidGraphicsHelper>();

    public override byte[] CropImage(byte[] imageBytes, RectangleF normalizedBoundingBox)
    {
        return CropImage(imageBytes, normalizedBoundingBox, 0);
    }

    /// <summary>
    /// Box values are fractions of the image size. The box is grown about its center, converted to
    /// pixels, clipped to the image and cut out. The result is re-encoded as JPEG whatever the
    /// input format.
    /// </summary>
    public override byte[] CropImage(byte[] imageBytes, RectangleF normalizedBoundingBox, float scaleBoundingBoxPercent)
    {
        var croppingBox = ScaleRectFromCenter(normalizedBoundingBox, scaleBoundingBoxPercent);

        var image = BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length);

        var left = (int)(croppingBox.X * image.Width);
        var top = (int)(croppingBox.Y * image.Height);
        var width = (int)(croppingBox.Width * image.Width);
        var height = (int)(croppingBox.Height * image.Height);
        // Clips the box to the image. On a 1000 px wide image, left -100 and width 500 give width
        // min(400, 1000) − 0 = 400 and left 0. Width must be computed before left is clamped,
        // because it uses the unclamped left.
        width = Math.Min(left + width, image.Width) - Math.Max(left, 0);
        height = Math.Min(top + height, image.Height) - Math.Max(top, 0);
        left = Math.Max(left, 0);
        top = Math.Max(top, 0);

        var newImage = Bitmap.CreateBitmap(image, left, top, width, height);
        return BitmapToByteArray(newImage);
    }

    /// <summary>
    /// The factor is a fraction added to 1: with 0.2, (0.1, 0.2, 0.5, 0.5) becomes (0.05, 0.15,
    /// 0.6, 0.6). X and Y move back by half the growth so the center stays put.
    /// </summary>
    private static RectangleF ScaleRectFromCenter(RectangleF rect, float centerScalePercent)
    {
        var width = rect.Width * (1 + centerScalePercent);
        var height = rect.Height * (1 + centerScalePercent);

        var x = rect.X - (width - rect.Width) / 2;
        var y = rect.Y - (height - rect.Height) / 2;

        return new RectangleF(x, y, width, height);
    }

    public override Size ImageSizeFromBytes(byte[] imageBytes)
    {
        var image = BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length);
        // Undecodable bytes give an empty 0 × 0 Size, after logging, instead of an exception.
        if (image == null)
        {
            Logger.Error($"{nameof(ImageSizeFromBytes)} : Image bytes cannot be decoded into a bitmap");
            return new Size();
        }

        return new Size(image.Width, image.Height);
    }

    /// <summary>
    /// Despite the name, this stretches the whole decoded image to exactly width × height, scaling
    /// each axis separately. It returns null when decoding fails.
    /// </summary>
    public static async Task<Bitmap> CropImageAsync(byte[] image, int width, int height)
    {
        var sourceBitmap = await BitmapFactory.DecodeByteArrayAsync(image, 0, image.Length);
        var croppedBitmap = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);

        if (sourceBitmap == null || croppedBitmap == null)
        {
            Logger.Error($"{nameof(CropImageAsync)} : sourceBitmap or croppedBitmap is null");
            return null;
        }

        var transformationMatrix = GetTransformationMatrix(sourceBitmap.Width, sourceBitmap.Height, width, height);
        var invertTransform = new Matrix();
        transformationMatrix.Invert(invertTransform);
        var canvas = new Canvas(croppedBitmap);
        canvas.DrawBitmap(sourceBitmap, transformationMatrix, null);

        return croppedBitmap;
    }

    /// <summary>
    /// Flattens a bitmap into three floats per pixel in row-major order, returned as raw float
    /// bytes: a 224 × 224 bitmap gives 50,176 pixels, 150,528 floats and 602,112 bytes.
    /// </summary>
    public static ByteBuffer GetBitmapAsByteBuffer(Bitmap bitmap)
    {
        int[] pixels = GetPixelsFromBitmap(bitmap);

        var pixelsAsFloat = PixelsAsIntToPixelsWithOneFloatPerChannel(pixels);
        var floatsAsBytes = FloatArrayToByteArray(pixelsAsFloat);

        return ByteArrayToByteBuffer(floatsAsBytes);
    }

    private static int[] GetPixelsFromBitmap(Bitmap bitmap)
    {
        var pixels = new int[bitmap.Width * bitmap.Height];
        bitmap.GetPixels(pixels, 0, bitmap.Width, 0, 0, bitmap.Width, bitmap.Height);
        return pixels;
    }

    private static Span<float> PixelsAsIntToPixelsWithOneFloatPerChannel(Span<int> pixels)
    {
        var pixelsAsFloat = new float[pixels.Length * 3];

        for (int index = 0; index < pixels.Length; index++)
        {
            // Alpha is dropped and each channel is divided by 255, so 0xFF804020 gives 0.502,
            // 0.251 and 0.125.
            pixelsAsFloat[index * 3] = ((pixels[index] >> 16) & 0xFF) / 255.0f;
            pixelsAsFloat[index * 3 + 1] = ((pixels[index] >> 8) & 0xFF) / 255.0f;
            pixelsAsFloat[index * 3 + 2] = (pixels[index] & 0xFF) / 255.0f;
        }

        return pixelsAsFloat;
    }

    private static Span<byte> FloatArrayToByteArray(Span<float> floatArray)
    {
        var floatsAsBytes = new byte[floatArray.Length * 4];
        System.Buffer.BlockCopy(floatArray.ToArray(), 0, floatsAsBytes, 0, floatsAsBytes.Length);
        return floatsAsBytes;
    }

    private static ByteBuffer ByteArrayToByteBuffer(Span<byte> byteArray)
    {
        return ByteBuffer.Wrap(byteArray.ToArray());
    }

    /// <summary>
    /// Packs a YUV_420_888 image into one NV21 array (the full Y plane, then interleaved V and U)
    /// and converts that to an RGB bitmap. At 12 bits per pixel, 640 × 480 needs 307,200 × 12 / 8 =
    /// 460,800 bytes.
    /// </summary>
    public static Bitmap ImageToBitmap(Image image)
    {
        var numPixels = image.Width * image.Height;
        var numBytes = ImageFormat.GetBitsPerPixel(ImageFormatType.Yuv420888) * numPixels / 8;

        var destination = new byte[numBytes];

        Image.Plane[] planes = image.GetPlanes();
        for (var i = 0; i < planes.Length; i++)
        {
            Image.Plane imgPlane = planes[i];

            int dstStride;
            int dstPos;
            switch (i)
            {
                // Plane 0 is Y, copied into the first numPixels bytes.
                case 0:
                    dstStride = 1;
                    dstPos = 0;
                    break;
                // U (plane 1) fills every second byte from numPixels + 1, and V (plane 2) every
                // second byte from numPixels, giving the V-then-U order NV21 expects.
                case 1:
                    dstStride = 2;
                    dstPos = numPixels + 1;
                    break;
                case 2:
                    dstStride = 2;
                    dstPos = numPixels;
                    break;
                default:
                    throw new IndexOutOfRangeException("Image contains more than 3 planes.");
            }

            int srcStride = imgPlane.RowStride;
            int srcPixelStride = imgPlane.PixelStride;
            // Chroma planes are half size in both directions, so their crop is halved, e.g. (0, 0,
            // 640, 480) becomes (0, 0, 320, 240).
            Rect imgCrop = i == 0 ? image.CropRect : new Rect(
                image.CropRect.Left / 2,
                image.CropRect.Top / 2,
                image.CropRect.Right / 2,
                image.CropRect.Bottom / 2);
            int srcRowWidth = imgCrop.Width();
            int srcRowHeight = imgCrop.Height();
            int srcLength = (srcPixelStride == 1 && dstStride == 1) ? srcRowWidth : (srcRowWidth - 1) * srcPixelStride + 1;

            var buffer = new byte[((Java.Nio.Buffer)imgPlane.Buffer).Capacity()];
            imgPlane.Buffer.Get(buffer);
            Span<byte> imgPlaneBufferSpan = buffer;

            for (int row = 0; row < srcRowHeight; row++)
            {
                // Row start in the source; row stride may exceed the width because rows can be
                // padded. Crop top 0, left 4, row 2, row stride 648 and pixel stride 2 give 2 ×
                // 648 + 4 × 2 = 1304.
                int srcPos = (imgCrop.Top + row) * srcStride + imgCrop.Left * srcPixelStride;
                // Tightly packed Y rows are copied as one run. Otherwise bytes are read one pixel
                // stride apart and written dstStride apart.
                if (srcPixelStride == 1 && dstStride == 1)
                {
                    GetRange(destination, dstPos, 1, imgPlaneBufferSpan, srcPos, 1, srcLength);
                    dstPos += srcLength;
                }
                else
                {
                    GetRange(destination, dstPos, dstStride, imgPlaneBufferSpan, srcPos, srcPixelStride, srcRowWidth);
                    dstPos += dstStride * srcRowWidth;
                }
            }
        }
        return Com.Google.Android.Renderscript.Toolkit.Instance.YuvToRgbBitmap(destination.ToArray(),
            image.Width, image.Height, Com.Google.Android.Renderscript.YuvFormat.Nv21);
    }

    /// <summary>
    /// Strided copy: with dstStride 2, srcStride 2 and length 3, dst[s], dst[s+2] and dst[s+4]
    /// receive src[t], src[t+2] and src[t+4]. Span indexing throws if either range runs past its
    /// array.
    /// </summary>
    private static void GetRange(Span<byte> dstArr, int dstStart, int dstStride, Span<byte> srcArr, int srcStart, int srcStride, int length)
    {
        for (var i = 0; i < length; i++)
        {
            dstArr[dstStart + i * dstStride] = srcArr[srcStart + i * srcStride];
        }
    }

    /// <summary>
    /// JPEG at quality 100, so any transparency is lost.
    /// </summary>
    public static byte[] BitmapToByteArray(Bitmap bitmap)
    {
        using (var stream = new MemoryStream())
        {
            bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
            return stream.ToArray();
        }
    }

    /// <summary>
    /// Rotates by rotation degrees; for 90 or 270 the width and height swap. On any failure it logs
    /// and returns the input bitmap.
    /// </summary>
    public static Bitmap RotateBitmap(Bitmap bitmap, int rotation)
    {
        var resultBitmap = bitmap;

        try
        {
            var rotationMatrix = new Matrix();
            rotationMatrix.PostRotate(rotation);

            var compress = Bitmap.CreateScaledBitmap(bitmap, bitmap.Width, bitmap.Height, true);
            resultBitmap = Bitmap.CreateBitmap(compress, 0, 0, compress.Width, compress.Height, rotationMatrix, true);
        }
        catch (Exception e)
        {
            Logger.Error(e, $"{nameof(RotateBitmap)} : Failed to rotate bitmap");
        }

        return resultBitmap;
    }

    public static Bitmap BytesToBitmap(byte[] bytes)
    {
        return BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length);
    }

    public static Size GetBitmapSize(byte[] bytes)
    {
        var bitmap = BytesToBitmap(bytes);
        return new Size(bitmap.Width, bitmap.Height);
    }

    /// <summary>
    /// Cuts the detected region out of fitInfo's image. The pixel box is padded vertically, clamped
    /// to the image, resized by the inherited helper toward the aspect ratio of size, normalized
    /// and cropped. Any exception gives null.
    /// </summary>
    public static Bitmap GetCroppedImage(FitPic.Models.FitInfo fitInfo, Size size)
    {
        try
        {
            var graphicsHelper = new DroidGraphicsHelper();
            var imageSize = GetBitmapSize(fitInfo.ImageData);

            var boundingBox = graphicsHelper.GetBoundingBox(imageSize, fitInfo.EarDetectionResult.NormalizedBoundingBox.GetValueOrDefault());

            // Pads 5% of the box height above and below, so Y 100 and height 400 become Y 80 and
            // height 440. Near the top, Y stops at 0 but the height keeps both margins, and the
            // next check trims the bottom.
            var margin = 0.05f * boundingBox.Height;
            var expandedBoundingBox = new Rectangle
            {
                X = boundingBox.X,
                Y = (int)Math.Max(boundingBox.Y - margin, 0),
                Width = boundingBox.Width,
                Height = (int)(boundingBox.Height + (margin * 2))
            };

            if (expandedBoundingBox.Y + expandedBoundingBox.Height > imageSize.Height)
            {
                expandedBoundingBox.Height = imageSize.Height - expandedBoundingBox.Y;
            }

            var resizeBoundingBoxToFitAspectRatio = graphicsHelper.ResizeBoundingBoxToFitAspectRatio(imageSize, expandedBoundingBox, size);
            var normalizedBoundingBox = graphicsHelper.NormalizeBoundingBox(imageSize, resizeBoundingBoxToFitAspectRatio);

            return BytesToBitmap(graphicsHelper.CropImage(fitInfo.ImageData, normalizedBoundingBox));
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Scale-only matrix from source size to target size, identity when they match. 1280 × 720 to
    /// 640 × 640 gives 0.5 across and about 0.889 down.
    /// </summary>
    private static Matrix GetTransformationMatrix(int srcWidth, int srcHeight, int targetWidth, int targetHeight)
    {
        var matrix = new Matrix();
        if (srcWidth == targetWidth && srcHeight == targetHeight)
        {
            return matrix;
        }
        float scaleFactorX = (float)targetWidth / srcWidth;
        float scaleFactorY = (float)targetHeight / srcHeight;

        matrix.PostScale(scaleFactorX, scaleFactorY);

        return matrix;
    }
}
