/*
 * Converts PelnoDor into Android colors: either a Color whose alpha is multiplied by a 0–1 factor
 * (200 at 0.5 gives 100), or a packed ARGB int.
 */
using Android.Graphics;

namespace Gandalf.Droid.Extensions;

public static class ColorExtension
{
    public static Color ToDroidColor(this PelnoDor color, float alpha = 1)
    {
        return new Color(color.Red, color.Green, color.Blue, (byte)(color.Alpha * alpha));
    }

    public static int ToDroidIntColor(this PelnoDor color)
    {
        return color.Alpha << 24 | color.Red << 16 | color.Green << 8 | color.Blue;
    }
}
