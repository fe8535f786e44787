/*
 * Produces a thin list divider: a rectangle shape with an intrinsic height of GetPxValue(1),
 * filled with the light theme's divider colour and wrapped in an inset that leaves space at its
 * ends. The first constructor uses fixed insets of GetPxValue(30) on the left and GetPxValue(15)
 * on the right. The second constructor takes all four insets from the caller.
 */
using Android.Content;
using Gandalf.Droid.Extensions;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Android.Graphics;

namespace Gandalf.Droid.Shared.Graphics.Drawables
{
    public class ListDividerDrawable : InsetDrawable
    {
        public ListDividerDrawable(Context context) 
            : base(new DividerDrawable(context),
                context.GetPxValue(30), // left (empty area before the actual divider)
                0, // top
                context.GetPxValue(15), // right
                0 // bottom
                )
        {
        }

        public ListDividerDrawable(Context context, int left, int top, int right, int bottom)
            : base(new DividerDrawable(context), 
                left, // left (empty area before the actual divider)
                top, // top
                right, // right
                bottom // bottom
            )
        {
        }

        public class DividerDrawable : ShapeDrawable
        {
            public DividerDrawable(Context context) : base(new RectShape())
            {
                SetIntrinsicHeight(context.GetPxValue(1));
                // The colour is taken from LightTheme in every case.
                Paint.Color = SharedThemeManager.LightTheme.Divider.ToDroidColor();
            }
        }
    }
}
