/*
 * Swaps three specific drawable names for animation resource references, such as "spinner_medium"
 * to "@anim/spinner_anim". Any other name passes through unchanged.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;

namespace Gandalf.Droid.Cross.Converters;

public class DroidAnimateUnselectedValueConverter : MvxValueConverter<string, string>
{
    protected override string Convert(string value, Type targetType, object parameter, CultureInfo culture)
    {
        return value switch
               {
                   "icon_radiobutton_s" => "@anim/indicator_label_anim",
                   "spinner_medium" => "@anim/spinner_anim",
                   "progress_small" => "@anim/trusted_bond_connection_anim",
                   _ => value,
               };
    }
}
