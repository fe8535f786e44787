/*
 * Builds rectangular backgrounds with a 1dp border line along the bottom, the top, or both the top
 * and bottom edges of a view. Each method stacks two solid rectangles in a LayerDrawable. The
 * first fills the whole bounds in the border color. The second is drawn over it in the fill color
 * and inset by the border thickness on the chosen edges, so the border color shows only in the
 * uncovered strip.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Android.Util;

namespace Gandalf.Droid.Shared.Graphics
{
    public static class BorderBackgroundFactory
    {
        public static Drawable BottomBackground(PelnoDor fill, PelnoDor border, Context context)
        {
            ShapeDrawable outline = new ShapeDrawable(new RectShape());
            outline.Paint.Color = new Color(border.Red, border.Green, border.Blue, border.Alpha);
            ShapeDrawable backgroundFill = new ShapeDrawable(new RectShape());
            backgroundFill.Paint.Color = new Color(fill.Red, fill.Green, fill.Blue, fill.Alpha);
            var drawable = new LayerDrawable(new[] { outline, backgroundFill });
            // 1dp is converted to pixels and truncated: at density 2.0 this gives 2px, while at
            // density 0.75 it gives 0 and no border strip remains.
            int borderSize = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 1, context.Resources.DisplayMetrics);
            drawable.SetLayerInset(0, 0, 0, 0, 0);
            // The arguments are index, left, top, right, bottom, and only the bottom inset is
            // non-zero here. If the fill color is not opaque, the border color shows through the
            // whole background, not only the strip.
            drawable.SetLayerInset(1, 0, 0, 0, borderSize);
            return drawable;
        }

        public static Drawable TopBorderBackground(PelnoDor fill, PelnoDor border, Context context)
        {
            ShapeDrawable outline = new ShapeDrawable(new RectShape());
            outline.Paint.Color = new Color(border.Red, border.Green, border.Blue, border.Alpha);
            ShapeDrawable backgroundFill = new ShapeDrawable(new RectShape());
            backgroundFill.Paint.Color = new Color(fill.Red, fill.Green, fill.Blue, fill.Alpha);
            var drawable = new LayerDrawable(new[] { outline, backgroundFill });
            int borderSize = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 1, context.Resources.DisplayMetrics);
            drawable.SetLayerInset(0, 0, 0, 0, 0);
            drawable.SetLayerInset(1, 0, borderSize, 0, 0);
            return drawable;
        }

        public static Drawable TopBottomBorderBackground(PelnoDor fill, PelnoDor border, Context context)
        {
            ShapeDrawable outline = new ShapeDrawable(new RectShape());
            outline.Paint.Color = new Color(border.Red, border.Green, border.Blue, border.Alpha);
            ShapeDrawable backgroundFill = new ShapeDrawable(new RectShape());
            backgroundFill.Paint.Color = new Color(fill.Red, fill.Green, fill.Blue, fill.Alpha);
            var drawable = new LayerDrawable(new[] { outline, backgroundFill });
            int borderSize = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 1, context.Resources.DisplayMetrics);
            drawable.SetLayerInset(0, 0, 0, 0, 0);
            drawable.SetLayerInset(1, 0, borderSize, 0, borderSize);
            return drawable;
        }
    }
}
