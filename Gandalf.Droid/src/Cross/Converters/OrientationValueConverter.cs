/*
 * Maps GNOrientation to a LinearLayout orientation. Only Vertical maps to Vertical; every other
 * value becomes Horizontal.
 */
using System;
using System.Globalization;
using Android.Widget;
using Gandalf.ViewModels;
using MvvmCross.Converters;

namespace Gandalf.Droid.Cross.Converters;

public class OrientationValueConverter : MvxValueConverter<GNOrientation, Orientation>
{
    protected override Orientation Convert(GNOrientation value, Type targetType, object parameter, CultureInfo culture)
    {
        return value == GNOrientation.Vertical ? Orientation.Vertical : Orientation.Horizontal;
    }
}
