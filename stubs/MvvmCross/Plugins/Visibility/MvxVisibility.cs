// Stand-in for MvvmCross: the Visibility plugin's converters (a truthy value is Visible, else Collapsed; inverted the other way).
using System;
using System.Globalization;
using MvvmCross.Binding.Extensions;
using MvvmCross.Converters;

namespace MvvmCross.Plugin.Visibility
{
    public enum MvxVisibility
    {
        Visible,
        Collapsed,
        Hidden
    }

    public abstract class MvxBaseVisibilityValueConverter : MvxValueConverter
    {
        /// <summary>Whether the value shows the view: true, non-null, non-empty and non-zero values do.</summary>
        protected virtual bool IsVisible(object value) => value.ConvertToBoolean();

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            IsVisible(value) ? MvxVisibility.Visible : MvxVisibility.Collapsed;
    }

    public class MvxVisibilityValueConverter : MvxBaseVisibilityValueConverter
    {
    }

    public class MvxInvertedVisibilityValueConverter : MvxBaseVisibilityValueConverter
    {
        protected override bool IsVisible(object value) => !base.IsVisible(value);
    }

    [MvxPlugin]
    public class Plugin : IMvxPlugin
    {
        /// <summary>Offers the converters by name ("Visibility", "InvertedVisibility") to bindings that name them.</summary>
        public void Load()
        {
            if (Mvx.IoCProvider.TryResolve(out IMvxValueConverterRegistry registry))
            {
                registry.AddOrOverwrite("Visibility", new MvxVisibilityValueConverter());
                registry.AddOrOverwrite("InvertedVisibility", new MvxInvertedVisibilityValueConverter());
            }
        }
    }
}
