/*
 * Maps true to Visible and false to Invisible, so a hidden view keeps its layout space rather than
 * collapsing as Gone would.
 */
using System;
using System.Globalization;
using Android.Views;
using MvvmCross.Converters;

namespace Gandalf.Droid.Cross.Converters;

public class VisibilityValueConverter : MvxValueConverter<bool, ViewStates>
{
    protected override ViewStates Convert(bool value, Type targetType, object parameter, CultureInfo culture)
    {
        return value ? ViewStates.Visible : ViewStates.Invisible;
    }
}
