/*
 * Wraps a PelnoDor as a single-state ColorStateList. It reuses DroidColorFromColorValueConverter
 * for the colour itself.
 */
using System;
using System.Globalization;
using Android.Content.Res;
using DroidColor = Android.Graphics.Color;
using PelnoDor = Gandalf.PelnoDor;
using MvvmCross.Converters;

namespace Gandalf.Droid.Cross.Converters;

public class DroidColorStateListFromColorValueConverter : MvxValueConverter<PelnoDor,ColorStateList>
{
    private readonly DroidColorFromColorValueConverter _colorValueConverter = new ();
        
    protected override ColorStateList Convert(PelnoDor value, Type targetType, object parameter, CultureInfo culture)
    {
        // This calls the converter's object-based Convert, which returns object, so the result is
        // cast back to an Android Color.
        return ColorStateList.ValueOf((DroidColor)_colorValueConverter.Convert(value, targetType, parameter, culture));
    }
}
