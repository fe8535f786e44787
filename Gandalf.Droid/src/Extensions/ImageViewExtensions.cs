/*
 * ImageView helpers for color tinting and for starting or stopping a frame animation.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using Gandalf.Helpers;

namespace Gandalf.Droid.Extensions;

public static class ImageViewExtensions
{
    public static void TintImage(this ImageView imageView, Color color)
    {
        if (imageView == null)
        {
            return;
        }
        
        // SrcIn keeps the image's shape and alpha and replaces its color. Failures are left to
        // ExceptionHelper.CatchAll.
        ExceptionHelper.CatchAll(() =>
        {
            imageView.SetColorFilter(color, PorterDuff.Mode.SrcIn);
        });
    }

    /// <summary>
    /// The view's Drawable must be an AnimationDrawable, or the cast throws.
    /// </summary>
    public static void StartAnimationDrawable(this ImageView imageView)
    {
        ((AnimationDrawable)imageView.Drawable).Start();

    }

    public static void StopAnimationDrawable(this ImageView imageView)
    {

        ((AnimationDrawable)imageView.Drawable).Stop();
    }
}
