/*
 * Converts dp to whole pixels using the display metrics of the Context passed as the parameter.
 * The cast truncates, so 5 dp at density 1.5 gives 7.5, which becomes 7.
 */
using System;
using System.Globalization;
using Android.Content;
using Android.Util;
using MvvmCross.Converters;

namespace Gandalf.Droid.Cross.Converters
{
    public class DpToIntPxValueConverter : MvxValueConverter<float, int>
    {
        protected override int Convert(float value, Type targetType, object parameter, CultureInfo culture)
        {
            var ctx = (Context)parameter;
            
            return (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, value, ctx.Resources.DisplayMetrics);
        }
    }
}
