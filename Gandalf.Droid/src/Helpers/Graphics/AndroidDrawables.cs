/*
 * Builds GradientDrawable backgrounds for views: rounded rectangles with an optional fill, and
 * ovals with an optional fill and stroke. The density-aware overload converts a dp radius to
 * pixels and then hands off to the pixel overload.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Gandalf.Droid.Helpers.Graphics
{
    public static class AndroidDrawables
    {
        public static GradientDrawable RoundedDrawable(int color, float radius, DisplayMetrics displayMetrics)
        {
            // ApplyDimension scales dp by the screen density and the cast truncates, so 3 dp at
            // density 2.625 (7.875 px) becomes a 7 px radius.
            return RoundedDrawable(color, (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, radius, displayMetrics));
        }

        public static GradientDrawable RoundedDrawable(int? color, int radius)
        {
            var drawable = new GradientDrawable();
            if (color != null)
            {
                drawable.SetColor(color.Value);
            }
            drawable.SetCornerRadius(radius);
            return drawable;
        }

        public static GradientDrawable Circle(int? backgroundColor, int strokeWidth = 0, int? strokeColor = null)
        {
            var drawable = new GradientDrawable();
            drawable.SetShape(ShapeType.Oval);
            // An array of eight zeros gives all four corners a radius of zero.
            drawable.SetCornerRadii(new float[8]);
            if (backgroundColor != null)
            {
                drawable.SetColor(backgroundColor.Value);
            }
            // A stroke is drawn only when the width is positive and a color is given; either one
            // alone is ignored.
            if (strokeWidth > 0 && strokeColor != null)
            {
                drawable.SetStroke(strokeWidth, new Color(strokeColor.Value));
            }

            return drawable;
        }
    }
}
