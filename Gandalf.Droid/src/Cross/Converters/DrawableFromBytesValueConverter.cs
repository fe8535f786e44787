/*
 * Decodes an encoded image byte array into a BitmapDrawable. It uses the current MAUI activity's
 * resources for density, and a null array gives a null drawable.
 */
using System;
using System.Globalization;
using Android.Graphics;
using Android.Graphics.Drawables;
using Microsoft.Maui.ApplicationModel;
using MvvmCross.Converters;

namespace Gandalf.Droid.Cross.Converters;

public class DrawableFromBytesValueConverter : MvxValueConverter<byte[], Drawable>
{
    protected override Drawable Convert(byte[] value, Type targetType, object parameter, CultureInfo culture)
    {
        // Without this check, value.Length on the next line would throw for a null array.
        if (value == null) return null;
        var bitmap = BitmapFactory.DecodeByteArray(value, 0, value.Length);
        var currentActivity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
        return new BitmapDrawable(currentActivity.Resources, bitmap);
    }
}
