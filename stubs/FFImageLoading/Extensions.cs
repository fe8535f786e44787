// Stand-in for FFImageLoading.Extensions: conversions between density-independent and screen pixels.
using Android.Content.Res;

namespace FFImageLoading.Extensions
{
    public static class UnitsExtensions
    {
        public static int DpToPixels(this int dp) => (int)(dp * Resources.System.DisplayMetrics.Density + 0.5f);

        public static int PixelsToDp(this int px) => (int)(px / Resources.System.DisplayMetrics.Density + 0.5f);
    }
}
