/*
 * Builds an Android Color from a PelnoDor by passing its red, green, blue and alpha components, in
 * that order, to the Color constructor.
 */
using System;
using System.Globalization;
using Android.Graphics;
using PelnoDor = Gandalf.PelnoDor;
using DroidColor = Android.Graphics.Color;
using MvvmCross.Converters;

namespace Gandalf.Droid.Cross.Converters;

public class DroidColorFromColorValueConverter : MvxValueConverter<PelnoDor,Android.Graphics.Color>
{
    protected override Android.Graphics.Color Convert(PelnoDor value, Type targetType, object parameter, CultureInfo culture)
    {
        return new DroidColor(value.Red, value.Green, value.Blue, value.Alpha);
    }
}
