/*
 * Extends ImageSrcBinding so the resolved image is shown blurred. TransformDrawable turns the
 * source into a BitmapDrawable, or renders it onto a new bitmap when it is another drawable type.
 * It then creates a blank ARGB bitmap drawable of the same size. Finally it assigns that drawable
 * the output of the RenderScript Toolkit blur, using a radius derived from 6 dp.
 */
using System;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Gandalf.Droid.Cross.Bindings;

public class BlurredImageSrcBinding : ImageSrcBinding
{
    public BlurredImageSrcBinding(ImageView imageView) : base(imageView)
    {
    }

    /// <summary>
    /// Called by ImageSrcBinding.SetValue with the drawable it loaded. The returned drawable is the
    /// one set on the ImageView.
    /// </summary>
    protected override Drawable TransformDrawable(Drawable src)
    {
        var inputBitmap = FromDrawable(src);
        var outputBitmap = FromBitmapDrawable(inputBitmap);
        BlurreBitmapDrawable(inputBitmap, outputBitmap);
        return outputBitmap;
    }

    private void BlurreBitmapDrawable(BitmapDrawable inputBitmap, BitmapDrawable outputBitmap)
    {
        // Only accept radius 1..25. Radius is in pixel-space => scale it up by density.
        var density = _imageView.Context.Resources.DisplayMetrics; 
        var radius = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 6.0f, density); 
        // The radius is 6 dp converted to pixels and truncated. At density 2.0 it is 12 and at 3.5
        // it is 21. At density 4.5 it would be 27, which is clamped to 25.
        radius = Math.Clamp(radius, 1, 25);
        outputBitmap.Bitmap = global::Com.Google.Android.Renderscript.Toolkit.Instance.Blur(inputBitmap.Bitmap, radius);
    }

    private BitmapDrawable FromBitmapDrawable(BitmapDrawable src)
    {
        var  width = src.Bitmap.Width;
        var height = src.Bitmap.Height;            
        var bitmap = Android.Graphics.Bitmap.CreateBitmap(width, height, Android.Graphics.Bitmap.Config.Argb8888);
        return new BitmapDrawable(_imageView.Resources, bitmap);
    }

    private BitmapDrawable FromDrawable(Drawable src)
    {
        // A BitmapDrawable is used directly, so its own bitmap is what gets blurred.
        if (src is BitmapDrawable drawable)
            return drawable;
            
        // Rare fallback - for VectorDrawables, LayerDrawables, etc.
        var bounds = src.Bounds;
        if (bounds.IsEmpty)
        {
            src.SetBounds(0, 0, Math.Max(1, src.IntrinsicWidth), Math.Max(1, src.IntrinsicHeight));
            bounds = src.Bounds;
        }
        // The drawable is drawn at its current bounds; empty bounds fall back to its intrinsic
        // size, since CreateBitmap rejects a zero-size bitmap.
        var bmp = Android.Graphics.Bitmap.CreateBitmap(bounds.Width(), bounds.Height(), Android.Graphics.Bitmap.Config.Argb8888);
        var canvas = new Android.Graphics.Canvas(bmp);
        // The drawable draws at its current bounds onto a canvas backed by bmp, which becomes the
        // blur input.
        src.Draw(canvas);
        return new BitmapDrawable(_imageView.Resources, bmp);
    }
}
