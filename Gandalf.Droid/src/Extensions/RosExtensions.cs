/*
 * View helpers for the ROS screens: horizontal padding from the ros_left_right_padding dimension,
 * an always-visible rounded scrollbar thumb, and a search for a WebView among a list's children.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace Gandalf.Droid.Extensions;

public static class RosExtensions
{
    public static void SetROSLeftRightPadding(this View view)
    {
        var leftRightPadding = view.GetROSLeftRightPadding();
        // Top and bottom padding are set to 0, replacing any existing vertical padding.
        view.SetPadding(leftRightPadding, 0, leftRightPadding, 0);
    }

    public static int GetROSLeftRightPadding(this View view)
    {
        return view.Resources.GetDimensionPixelSize(Resource.Dimension.ros_left_right_padding);
    }

    public static void SetROSScrollBar(this View view)
    {
        view.VerticalScrollBarEnabled = true;
        view.ScrollbarFadingEnabled = false;

        var drawables = new Drawable[1];
        var scrollbarWidth = view.Context.GetPxValue(4);
        // All eight radii (x and y for each corner) are 4dp, rounding every corner of the thumb.
        var scrollbar = new ShapeDrawable(new RoundRectShape(new float[]
        {
            scrollbarWidth, scrollbarWidth, scrollbarWidth, scrollbarWidth,
            scrollbarWidth, scrollbarWidth, scrollbarWidth, scrollbarWidth
        }, new RectF(), null));
        scrollbar.Paint.Color = Color.Black;
        // 40% opacity: 0.4 × 255 = 102.
        scrollbar.Paint.Alpha = (int)(0.4 * 255);
        scrollbar.SetIntrinsicWidth(view.Context.GetPxValue(4));

        drawables[0] = scrollbar;
        var layerScrollbar = new LayerDrawable(drawables);
        // Keeps the thumb 2dp away from the right edge.
        layerScrollbar.SetLayerInset(0, 0, 0, view.Context.GetPxValue(2), 0);

        view.SetScrollbarDrawable(layerScrollbar);
    }

    /// <summary>
    /// Only direct children are checked, which for a list are the rows currently attached. Returns
    /// the first WebView found, or null.
    /// </summary>
    public static WebView FindWebViewInList(this AbsListView listView)
    {
        for (int j = 0; j < listView.ChildCount; ++j)
        {
            if (listView.GetChildAt(j) is WebView webView)
            {
                return webView;
            }
        }
        return null;
    }
}
