/*
 * Sets up a Paint for filled, anti-aliased borders, using the given height as its stroke width.
 */
using Android.Graphics;

namespace Gandalf.Droid.Shared.Factories
{
    public static class PaintFactory
    {
        public static void SetupBorderPaint(this Paint borderPaint, int borderHeight)
        {
            borderPaint.SetStyle(Paint.Style.Fill);
            borderPaint.StrokeWidth = borderHeight;
            borderPaint.AntiAlias = true;
        }
    }
}
