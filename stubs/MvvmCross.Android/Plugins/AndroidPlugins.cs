// Stand-in for MvvmCross: the Color and Visibility plugins' Android parts (native colours, visibility as ViewStates).
using System;
using System.Globalization;
using Android.Views;
using MvvmCross.Converters;
using MvvmCross.Plugin;

namespace MvvmCross.Plugin.Color.Platforms.Android
{
    public static class MvxColorExtensions
    {
        public static global::Android.Graphics.Color ToNativeColor(this System.Drawing.Color color) =>
            new global::Android.Graphics.Color(color.R, color.G, color.B, color.A);

        public static System.Drawing.Color ToSystemColor(this global::Android.Graphics.Color color) =>
            System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
    }

    /// <summary>Turns a System.Drawing.Color into Android's Color for a binding target.</summary>
    public class MvxNativeColorValueConverter : MvxValueConverter<System.Drawing.Color, global::Android.Graphics.Color>
    {
        protected override global::Android.Graphics.Color Convert(System.Drawing.Color value, Type targetType, object parameter, CultureInfo culture) =>
            value.ToNativeColor();
    }

    [MvxPlugin]
    public class Plugin : IMvxPlugin
    {
        /// <summary>Offers the converter by name ("NativeColor") and applies it to System.Drawing.Color values bound to Android colours.</summary>
        public void Load()
        {
            var converter = new MvxNativeColorValueConverter();
            if (Mvx.IoCProvider.TryResolve(out IMvxValueConverterRegistry registry))
                registry.AddOrOverwrite("NativeColor", converter);
            if (Mvx.IoCProvider.TryResolve(out IMvxAutoValueConverters autoConverters))
                autoConverters.Register(typeof(System.Drawing.Color), typeof(global::Android.Graphics.Color), converter);
        }
    }
}

namespace MvvmCross.Plugin.Visibility.Platforms.Android
{
    [MvxPlugin]
    public class Plugin : IMvxPlugin
    {
        /// <summary>Bindings of MvxVisibility values to Android views become ViewStates.</summary>
        public void Load()
        {
            if (Mvx.IoCProvider.TryResolve(out IMvxAutoValueConverters autoConverters))
                autoConverters.Register(typeof(MvxVisibility), typeof(ViewStates), new MvvmCross.Platforms.Android.Binding.MvxVisibilityToViewStatesConverter());
        }
    }
}
