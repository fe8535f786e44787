/*
 * Converts a dp value to float pixels using the display metrics of the Context passed as the
 * converter parameter. For example, 8 dp at density 2.5 gives 20.0.
 */
using System;
using System.Globalization;
using Android.Content;
using Android.Util;
using MvvmCross.Converters;

namespace Gandalf.Droid.Cross.Converters;

public class DpToFloatPxValueConverter : MvxValueConverter<float, float>
{
    protected override float Convert(float value, Type targetType, object parameter, CultureInfo culture)
    {
        // The parameter must be a Context; null or another type fails here.
        var ctx = (Context)parameter;
            
        return TypedValue.ApplyDimension(ComplexUnitType.Dip, value, ctx.Resources.DisplayMetrics);
    }
}
