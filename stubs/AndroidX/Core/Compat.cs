// Stand-in for AndroidX: androidx.core (ContextCompat, ActivityCompat, ResourcesCompat, DrawableCompat, ColorUtils, ViewCompat).
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace AndroidX.Core.Content
{
    [Register("androidx/core/content/ContextCompat")]
    public partial class ContextCompat : Java.Lang.Object
    {
        /// <summary>
        /// Unlike AndroidX, which on newer Android returns the context's own main executor, this
        /// stub returns a new executor on every call.
        /// </summary>
        public static Drawable GetDrawable(Context context, int id) => context.GetDrawable(id);
        public static Color GetColor(Context context, int id) => context.GetColor(id);
        public static Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);
    }
}

namespace AndroidX.Core.Content.Resources
{
    [Register("androidx/core/content/res/ResourcesCompat")]
    public sealed class ResourcesCompat : Java.Lang.Object
    {
        public static Drawable GetDrawable(Android.Content.Res.Resources res, int id, Android.Content.Res.Resources.Theme theme) => res.GetDrawable(id, theme);
    }
}

namespace AndroidX.Core.App
{
    [Register("androidx/core/app/ActivityCompat")]
    public class ActivityCompat : AndroidX.Core.Content.ContextCompat
    {
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode) => activity.RequestPermissions(permissions, requestCode);
        public static bool ShouldShowRequestPermissionRationale(Android.App.Activity activity, string permission) => activity.ShouldShowRequestPermissionRationale(permission);
    }
}

namespace AndroidX.Core.Graphics
{
    [Register("androidx/core/graphics/ColorUtils")]
    public sealed class ColorUtils : Java.Lang.Object
    {
        /// <summary>Mixes two ARGB colours: ratio 0 gives the first, 1 the second.</summary>
        public static int BlendARGB(int color1, int color2, float ratio)
        {
            var inverse = 1f - ratio;
            var a = ((color1 >> 24) & 0xFF) * inverse + ((color2 >> 24) & 0xFF) * ratio;
            var r = ((color1 >> 16) & 0xFF) * inverse + ((color2 >> 16) & 0xFF) * ratio;
            var g = ((color1 >> 8) & 0xFF) * inverse + ((color2 >> 8) & 0xFF) * ratio;
            var b = (color1 & 0xFF) * inverse + (color2 & 0xFF) * ratio;
            return ((int)a << 24) | ((int)r << 16) | ((int)g << 8) | (int)b;
        }

        /// <summary>An opaque colour from hue (0..360), saturation and lightness (0..1).</summary>
        public static int HSLToColor(float[] hsl)
        {
            float h = hsl[0], s = hsl[1], l = hsl[2];
            var c = (1f - Math.Abs(2 * l - 1f)) * s;
            var m = l - 0.5f * c;
            var x = c * (1f - Math.Abs((h / 60f % 2f) - 1f));
            var hueSegment = (int)h / 60;
            float r = 0, g = 0, b = 0;
            switch (hueSegment)
            {
                case 0: r = c; g = x; break;
                case 1: r = x; g = c; break;
                case 2: g = c; b = x; break;
                case 3: g = x; b = c; break;
                case 4: r = x; b = c; break;
                // Any segment above 5 comes here, such as from a hue of 420 or one below -60, and
                // gets this last formula; AndroidX handles only segments 0 to 6 and leaves any
                // other hue black.
                default: r = c; b = x; break;
            }
            // Math.Round here rounds halves to even, while AndroidX uses Java's Math.round, which
            // rounds halves up, so a channel landing exactly on .5 can come out one lower.
            int Channel(float v) => Math.Max(0, Math.Min(255, (int)Math.Round((v + m) * 255f)));
            return unchecked((int)0xFF000000) | (Channel(r) << 16) | (Channel(g) << 8) | Channel(b);
        }

    }
}

namespace AndroidX.Core.Graphics.Drawable
{
    [Register("androidx/core/graphics/drawable/DrawableCompat")]
    public sealed class DrawableCompat : Java.Lang.Object
    {
        public static Android.Graphics.Drawables.Drawable Wrap(Android.Graphics.Drawables.Drawable drawable) => drawable;
        public static void SetTint(Android.Graphics.Drawables.Drawable drawable, int tint) => drawable.SetTint(tint);
        public static void SetTintList(Android.Graphics.Drawables.Drawable drawable, ColorStateList tint) => drawable.SetTintList(tint);
        public static void SetTintMode(Android.Graphics.Drawables.Drawable drawable, PorterDuff.Mode tintMode) => drawable.SetTintMode(tintMode);
    }
}

namespace AndroidX.Core.View
{
    [Register("androidx/core/view/ViewCompat")]
    public class ViewCompat : Java.Lang.Object
    {
        /// <summary>
        /// This stub invalidates at once on the calling thread, whereas AndroidX posts the
        /// invalidation for the next animation frame and may be called off the UI thread.
        /// </summary>
        public static void PostInvalidateOnAnimation(Android.Views.View view) => view.Invalidate();
        public static void SetElevation(Android.Views.View view, float value) => view.Elevation = value;
        public static void SetTranslationZ(Android.Views.View view, float translationZ) => view.TranslationZ = translationZ;
    }
}

