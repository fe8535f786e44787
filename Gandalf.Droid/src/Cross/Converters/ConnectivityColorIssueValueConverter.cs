/*
 * Maps a flag to a colour from the light theme: true gives Brand and false gives Background3. The
 * light theme is used whatever theme is active.
 */
using System;
using System.Globalization;
using Android.Graphics;
using Gandalf.Droid.Extensions;
using MvvmCross.Converters;

namespace Gandalf.Droid.Cross.Converters;

public class ConnectivityColorIssueValueConverter : MvxValueConverter<bool, Color>
{
    protected override Color Convert(bool value, Type targetType, object parameter, CultureInfo culture)
    {
        return value ?
                   SharedThemeManager.LightTheme.Brand.ToDroidColor()
                   : SharedThemeManager.LightTheme.Background3.ToDroidColor();
    }
}
