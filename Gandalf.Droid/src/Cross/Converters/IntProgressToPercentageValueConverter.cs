/*
 * Turns an integer percentage into a fraction: 50 gives 0.5 and 150 gives 1.5. No clamping is
 * applied.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;

namespace Gandalf.Droid.Cross.Converters;

public class IntProgressToPercentageValueConverter : MvxValueConverter<int, double>
{
    protected override double Convert(int value, Type targetType, object parameter, CultureInfo culture)
    {
        return value/100.00;
    }
}
