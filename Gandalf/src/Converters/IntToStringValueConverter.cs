/*
 * Binding converter that turns an int into its text with int.ToString, ignoring the parameter and
 * culture arguments.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;

namespace Gandalf.Converters
{
    public class IntToStringValueConverter : MvxValueConverter<int, string>
    {
        protected override string Convert(int value, Type targetType, object parameter, CultureInfo culture)
        {
            return value.ToString();
        }
    }
}
