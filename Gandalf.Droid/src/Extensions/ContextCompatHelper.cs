/*
 * Resolves a color resource through ContextCompat and wraps the resulting ARGB int in an Android
 * Color.
 */
using Android.Content;
using Android.Graphics;
using AndroidX.Core.Content;

namespace Gandalf.Droid.Extensions;

public static class ContextCompatHelper
{
    public static Color GetColorObject(this Context context, int colorId)
    {
        return new Color(ContextCompat.GetColor(context, colorId));
    }
}
