// Stand-in for the RenderScript Intrinsics Replacement Toolkit (Com.Google.Android.Renderscript): image operations on bitmaps; the stand-in's bitmaps carry no pixels, so results keep the input's size and format.
using Android.Graphics;
using Android.Runtime;

namespace Com.Google.Android.Renderscript
{
    public enum YuvFormat { Nv21 = 17, Yv12 = 842094169 }

    [Register("com/google/android/renderscript/Toolkit")]
    public sealed class Toolkit : Java.Lang.Object
    {
        public static Toolkit Instance { get; } = new Toolkit();

        Toolkit() { }

        /// <summary>Blurs the bitmap with the radius, which must be 1 to 25.</summary>
        public Bitmap Blur(Bitmap inputBitmap, int radius)
        {
            if (radius < 1 || radius > 25)
            {
                throw new Java.Lang.IllegalArgumentException("RenderScript Toolkit blur. The radius should be between 1 and 25. " + radius + " provided.");
            }
            return Bitmap.CreateBitmap(inputBitmap);
        }

        public Bitmap Blur(Bitmap inputBitmap) => Blur(inputBitmap, 5);

        /// <summary>Converts a YUV image of the size to an ARGB bitmap.</summary>
        public Bitmap YuvToRgbBitmap(byte[] inputArray, int sizeX, int sizeY, YuvFormat format)
        {
            if (sizeX % 2 != 0 || sizeY % 2 != 0)
            {
                throw new Java.Lang.IllegalArgumentException("RenderScript Toolkit yuvToRgb. Non-even dimensions are not supported. " + sizeX + " and " + sizeY + " were provided.");
            }
            return Bitmap.CreateBitmap(sizeX, sizeY, Bitmap.Config.Argb8888);
        }
    }
}
