/*
 * Tints a Switch's thumb and track with state-based color lists. TintDefaultColors fills these in
 * from theme colors, mixing the dark theme's Brand and Element with the light theme's Background2.
 */
using System;
using Android.Content.Res;
using Android.Graphics;
using Android.Widget;
using Gandalf.Droid.Utils;

namespace Gandalf.Droid.Extensions;

public static class SwitchExtensions
{
    public static void TintDefaultColors(this global::Android.Widget.Switch switchWidget)
    {
        switchWidget.Tint(
            SharedThemeManager.DarkTheme.Brand.ToDroidColor(),
            SharedThemeManager.LightTheme.Background2.ToDroidColor(),
            SharedThemeManager.DarkTheme.Brand.ToDroidColor(),
            SharedThemeManager.DarkTheme.Element.ToDroidColor(),
            SharedThemeManager.DarkTheme.Element.ToDroidColor()
        );
    }

    // Thumb and track must be an 9-patch or an layer_list drawable
    public static void Tint(
        this global::Android.Widget.Switch switchWidget,
        Color thumbChecked,
        Color thumbUncheck,
        Color trackChecked,
        Color trackUncheck,
        Color disabled)
    {
        // ColorStateList picks the first matching row, so order matters: a disabled switch gets
        // the disabled color even when it is checked. A negated attribute matches when that state
        // is off.
        var states = new[] {
            new[] { -global::Android.Resource.Attribute.StateEnabled },
            new[] { -global::Android.Resource.Attribute.StateChecked },
            new[] { global::Android.Resource.Attribute.StateChecked },
        };

        // Colors line up index for index with the state rows; the cast yields the packed ARGB int.
        var thumbColors = new[] { (int)disabled, (int)thumbUncheck, (int)thumbChecked };
        var trackColors = new[] { (int)disabled, (int)trackUncheck, (int)trackChecked };

        TintHelper.TintDrawable(switchWidget.ThumbDrawable, new ColorStateList(states, thumbColors));
        TintHelper.TintDrawable(switchWidget.TrackDrawable, new ColorStateList(states, trackColors));
    }
}
