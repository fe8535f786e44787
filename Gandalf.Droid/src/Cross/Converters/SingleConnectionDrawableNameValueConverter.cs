/*
 * Picks a corner connector drawable name. GravityFlags.Start gives a left corner and End gives a
 * right corner, with true selecting the dotted variant. A null parameter or any other gravity
 * returns an empty name.
 */
using System;
using System.Globalization;
using Android.Views;
using MvvmCross.Converters;

namespace Gandalf.Droid.Cross.Converters;

public class SingleConnectionDrawableNameValueConverter : MvxValueConverter<bool, string>
{
    protected override string Convert(bool value, Type targetType, object parameter, CultureInfo culture)
    {
        if ( parameter != null )
        {
            // The parameter must unbox as GravityFlags; another type throws here.
            var gravity = (GravityFlags)parameter;
            // This is an exact equality check, so combined flags such as Start with a vertical
            // gravity match neither branch.
            if (gravity == GravityFlags.Start)
            {
                return value ? "con_corner_left_up_dotted" : "con_corner_left_up";
            }
            else if (gravity == GravityFlags.End)
            {
                return value ? "con_corner_right_up_dotted" : "con_corner_right_up";
            }
        }
        
        return string.Empty;
    }
}
