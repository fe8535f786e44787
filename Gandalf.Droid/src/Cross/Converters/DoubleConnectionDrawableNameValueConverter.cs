/*
 * Picks a connection line drawable name: true gives the dotted variant and false gives the solid
 * one.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;

namespace Gandalf.Droid.Cross.Converters;

public class DoubleConnectionDrawableNameValueConverter : MvxValueConverter<bool, string>
{
    protected override string Convert(bool value, Type targetType, object parameter, CultureInfo culture)
    {
        return value ? "con_line_streamer_dotted" : "con_line_streamer";
    }
}
