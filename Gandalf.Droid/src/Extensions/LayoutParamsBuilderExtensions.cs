/*
 * Fluent helpers for building layout params in code. Each Add* method creates params for a
 * RelativeLayout, LinearLayout or FrameLayout parent, assigns them to the view and returns them.
 * The Append* methods change that same object and return it so calls chain, e.g.
 * view.AddRelativeLayoutParams().AppendRule(LayoutRules.AlignParentTop).AppendMargins(0, 8, 0, 0).
 * The params type must match the view's parent layout. Width and height take pixels or the
 * MatchParent/WrapContent constants.
 */
using Android.Views;
using Android.Widget;

namespace Gandalf.Droid.Extensions;

public static class LayoutParamsBuilderExtensions
{
    public static RelativeLayout.LayoutParams AddRelativeLayoutParams(this View view, int width = ViewGroup.LayoutParams.WrapContent, int height = ViewGroup.LayoutParams.WrapContent)
    {
        var layoutParams = new RelativeLayout.LayoutParams(width, height);
        view.LayoutParameters = layoutParams;
        return layoutParams;
    }

    /// <summary>
    /// A rule without an anchor, for rules about the parent such as aligning to its top or
    /// centering in it.
    /// </summary>
    public static RelativeLayout.LayoutParams AppendRule(this RelativeLayout.LayoutParams layoutParams, LayoutRules verb)
    {
        layoutParams.AddRule(verb);
        return layoutParams;
    }

    /// <summary>
    /// anchor is the id of the sibling view the rule refers to, e.g. the view this one should sit
    /// below.
    /// </summary>
    public static RelativeLayout.LayoutParams AppendRule(this RelativeLayout.LayoutParams layoutParams, LayoutRules verb, int anchor)
    {
        layoutParams.AddRule(verb, anchor);
        return layoutParams;
    }

    public static RelativeLayout.LayoutParams AppendMargins(this RelativeLayout.LayoutParams layoutParams, int start, int top, int end, int bottom)
    {
        // Start and end margins follow layout direction, so they swap sides in right-to-left
        // layouts.
        layoutParams.MarginStart = start;
        layoutParams.TopMargin = top;
        layoutParams.MarginEnd = end;
        layoutParams.BottomMargin = bottom;
        return layoutParams;
    }

    public static LinearLayout.LayoutParams AddLinearLayoutParams(this View view, int width, int height)
    {
        var layoutParams = new LinearLayout.LayoutParams(width, height);
        view.LayoutParameters = layoutParams;
        return layoutParams;
    }
    
    public static LinearLayout.LayoutParams AddLinearLayoutParams(this View view, int width, int height, int weight)
    {
        // weight shares the LinearLayout's leftover space along its axis in proportion to the
        // other children's weights.
        var layoutParams = new LinearLayout.LayoutParams(width, height, weight);
        view.LayoutParameters = layoutParams;
        return layoutParams;
    }

    public static LinearLayout.LayoutParams AppendMargins(this LinearLayout.LayoutParams layoutParams, int start, int top, int end, int bottom)
    {
        layoutParams.MarginStart = start;
        layoutParams.TopMargin = top;
        layoutParams.MarginEnd = end;
        layoutParams.BottomMargin = bottom;
        return layoutParams;
    }

    public static LinearLayout.LayoutParams AppendGravity(this LinearLayout.LayoutParams layoutParams, GravityFlags gravity)
    {
        // This is the child's gravity inside its parent (layout gravity), not the gravity of its
        // own content.
        layoutParams.Gravity = gravity;
        return layoutParams;
    }

    public static FrameLayout.LayoutParams AddFrameLayoutParams(this View view, int width, int height)
    {
        var layoutParams = new FrameLayout.LayoutParams(width, height);
        view.LayoutParameters = layoutParams;
        return layoutParams;
    }

    public static FrameLayout.LayoutParams AppendMargins(this FrameLayout.LayoutParams layoutParams, int start, int top, int end, int bottom)
    {
        layoutParams.MarginStart = start;
        layoutParams.TopMargin = top;
        layoutParams.MarginEnd = end;
        layoutParams.BottomMargin = bottom;
        return layoutParams;
    }

    public static FrameLayout.LayoutParams AppendGravity(this FrameLayout.LayoutParams layoutParams, GravityFlags gravity)
    {
        layoutParams.Gravity = gravity;
        return layoutParams;
    }
}
