/*
 * Recolours image views, drawables and bitmaps. TintImage applies a selected-state tint list from
 * the light theme and leaves the tint mode at its default. The other helpers all use Multiply,
 * through DrawableCompat tints or a Porter-Duff colour filter.
 */
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using AndroidX.Core.Graphics.Drawable;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.Graphics;
using Gandalf.Helpers;

namespace Gandalf.Droid.Utils
{
    public static class TintHelper
    {
        /// <summary>
        /// The Selected flag is set before the tint list is applied, so the list built from the
        /// theme's Brand and Background3 colours resolves against the new state. A null view is
        /// ignored.
        /// </summary>
        public static void TintImage(ImageView imageView, bool Selected)
        {
            if (imageView == null)
                return;

            imageView.Selected = Selected;

            ColorStateList colorStateList = ColorStateListFactory.CreateSelectedList(SharedThemeManager.LightTheme.Brand, SharedThemeManager.LightTheme.Background3);
            var drawable = DrawableCompat.Wrap(imageView.Drawable);
            DrawableCompat.SetTintList(drawable, colorStateList);

            imageView.SetImageDrawable(drawable);
        }

        /// <summary>
        /// Multiply keeps each pixel's shading and alpha: a white pixel becomes exactly the tint
        /// colour, a black pixel stays black, and transparent areas stay transparent.
        /// </summary>
        private static PorterDuff.Mode TintMode = PorterDuff.Mode.Multiply;

        public static void TintImageDrawableWithStates(this ImageView imageView, ColorStateList colorStateList)
        {
            if (imageView == null)
                return;

            imageView.SetImageDrawable(TintDrawable(imageView.Drawable, colorStateList));
        }

        /// <summary>
        /// Draws the decoded resource through a Multiply colour filter onto a new bitmap with the
        /// same size and config, and returns that copy. The decoded original is left untinted.
        /// </summary>
        public static Bitmap TintBitMapFromDrawableRes(Android.Content.Res.Resources resources, int resDrawableId, PelnoDor color)
        {
            Bitmap bmpOriginal = BitmapFactory.DecodeResource(resources, resDrawableId);
            Bitmap bmpGrayscale = Bitmap.CreateBitmap(bmpOriginal.Width, bmpOriginal.Height, bmpOriginal.GetConfig());
            Paint paint = new Paint();
            paint.SetColorFilter(new PorterDuffColorFilter(color.ToDroidColor(), TintMode));

            Canvas c = new Canvas(bmpGrayscale);
            c.DrawBitmap(bmpOriginal, 0, 0, paint);

            return bmpGrayscale;
        }

        public static Drawable TintDrawable(Drawable drawable, Android.Graphics.Color color)
        {
            Drawable tintableDrawable = null;

            // tintableDrawable starts as null and is only set inside the delegate, so the caller
            // gets null unless Wrap completes.
            ExceptionHelper.CatchAll(() =>
            {
                tintableDrawable = DrawableCompat.Wrap(drawable);
                DrawableCompat.SetTint(tintableDrawable, (int)color);
                DrawableCompat.SetTintMode(tintableDrawable, TintMode);
            });

            return tintableDrawable;
        }

        public static Drawable TintDrawable(Drawable drawable, Android.Content.Res.ColorStateList colorStateList)
        {
            // Mutate gives the wrapped drawable its own state, so the tint list does not spread to
            // other drawables loaded from the same resource.
            var wrappedDrawable = DrawableCompat.Wrap(drawable).Mutate();
            DrawableCompat.SetTintList(wrappedDrawable, colorStateList);
            DrawableCompat.SetTintMode(wrappedDrawable, TintMode);
            return wrappedDrawable;
        }
    }
}
