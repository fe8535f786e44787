/*
 * Converts a PelnoDor value to an Android Color; only an alpha above zero replaces the value's own
 * alpha.
 */
using Android.Graphics;

namespace Gandalf.Droid.Shared.Extensions
{
    public static class ColorExtensions
    {
        public static Color ToAndroidColor(this PelnoDor color, int alpha = -1)
        {
            return new Color((int)color.Red, (int)color.Green, (int)color.Blue, alpha > 0 ? alpha : color.Alpha);
        }
    }
}
