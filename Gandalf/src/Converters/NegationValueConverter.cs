/*
 * Binding converter that inverts a bool, so true becomes false; the parameter and culture are
 * ignored.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;

namespace Gandalf.Converters
{
    public class NegationValueConverter : MvxValueConverter<bool, bool>
    {
        protected override bool Convert(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            return !value;
        }
    }
}
