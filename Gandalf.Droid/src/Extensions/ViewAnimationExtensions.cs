/*
 * Builds scale animations on a view's ViewPropertyAnimator, with an optional return leg. The
 * public Scale sets both axes to one value; when reverseScale is given, an end action starts a
 * second scale to that value on the same animator, and endAction runs only after that return leg.
 * The private overload applies duration and interpolator only when they are provided, so unset
 * ones keep the animator's current values.
 */
using System;
using Android.Views;
using Java.Lang;

namespace Gandalf.Droid.Extensions;

public static class ViewAnimationExtensions
{
    public static ViewPropertyAnimator AnimateScale(this View view, float scale, float? reverseScale = null, long? duration = null, global::Android.Animation.ITimeInterpolator interpolator = null, Action endAction = null)
    {
        return view.Animate().Scale(scale, reverseScale, duration, interpolator, endAction);
    }

    public static ViewPropertyAnimator Scale(this ViewPropertyAnimator animation, float scale, float? reverseScale = null, long? duration = null, global::Android.Animation.ITimeInterpolator interpolator = null, Action endAction = null)
    {
        // This resolves to the private two-axis overload, since a float matches scaleY exactly.
        // endAction is left out so it does not fire after the first leg.
        animation.Scale(scale, scale, duration, interpolator);
        if (reverseScale.HasValue)
        {
            animation.WithEndAction(new Runnable(() =>
            {
                animation.Scale(reverseScale.Value, reverseScale.Value, duration, interpolator);
                if (endAction != null)
                    animation.WithEndAction(new Runnable(endAction));
            }));
        }
        else if (endAction != null)
        {
            animation.WithEndAction(new Runnable(endAction));
        }

        return animation;
    }

    private static ViewPropertyAnimator Scale(this ViewPropertyAnimator animation, float scaleX, float scaleY, long? duration = null, global::Android.Animation.ITimeInterpolator interpolator = null, Action endAction = null)
    {
        animation.ScaleX(scaleX).ScaleY(scaleY);

        if (duration.HasValue)
            animation.SetDuration(duration.Value);

        if (interpolator != null)
            animation.SetInterpolator(interpolator);

        if (endAction != null)
            animation.WithEndAction(new Runnable(endAction));

        return animation;
    }
}
