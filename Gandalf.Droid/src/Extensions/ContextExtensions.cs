/*
 * Converts dp and sp values to pixels using the display metrics of a View's or Context's
 * resources, and looks up drawables by resource name.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using AndroidX.Core.Content.Resources;

namespace Gandalf.Droid.Extensions;

public static class ContextExtensions
{
    public static int GetPxValue(this View view, float dpValue)
    {
        return view.Resources.GetComplexUnitValue(dpValue, ComplexUnitType.Dip);
    }

    public static int GetPxValue(this Context context, float dpValue)
    {
        return context.Resources.GetComplexUnitValue(dpValue, ComplexUnitType.Dip);
    }

    public static float ToPxTextSize(this View view, float spValue)
    {
        return view.Resources.GetComplexUnitValue(spValue, ComplexUnitType.Sp);
    }

    public static float ToPxTextSize(this Context context, float spValue)
    {
        return context.Resources.GetComplexUnitValue(spValue, ComplexUnitType.Sp);
    }

    /// <summary>
    /// The ApplyDimension result is truncated to int, so 15dp at density 1.5 gives 22.5, returned
    /// as 22. The sp path also applies the user's font scale, and ToPxTextSize returns that
    /// truncated value as a float.
    /// </summary>
    private static int GetComplexUnitValue(this Android.Content.Res.Resources resources, float dpValue, ComplexUnitType unitType)
    {
        return (int)TypedValue.ApplyDimension(unitType, dpValue, resources.DisplayMetrics);
    }

    public static Drawable GetDrawableByResourceName(this Context context, string resourceName)
    {
        // A blank name gives null. The name is lowercased to match Android's lowercase resource
        // names, and an unknown name reaches GetDrawable as id 0.
        if (string.IsNullOrWhiteSpace(resourceName))
        {
            return null;
        }

        var id = DrawableHelper.GetDrawableId(resourceName.ToLower());
        return ResourcesCompat.GetDrawable(context.Resources, id, null);
    }
}
