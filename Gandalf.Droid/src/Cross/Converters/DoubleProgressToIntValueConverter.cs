/*
 * Scales a progress fraction to an int: 0.5 gives 5000, and 1.0 gives 10000. The cast truncates
 * toward zero.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;

namespace Gandalf.Droid.Cross.Converters;

public class DoubleProgressToIntValueConverter : MvxValueConverter<double, int>
{
    protected override int Convert(double value, Type targetType, object parameter, CultureInfo culture)
    {
        return (int)(value * 10000);
    }
}
