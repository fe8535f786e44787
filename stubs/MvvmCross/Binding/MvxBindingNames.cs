// Stand-in for MvvmCross: binding names the engine itself relies on.
namespace MvvmCross.Binding.Resources
{
    public static class MvxBindingNames
    {
        /// <summary>The name bound when a binding names no target property and the registry has no default for the target.</summary>
        public const string DataContext = "DataContext";
    }
}

namespace MvvmCross.Localization
{
    public static class MvxBindingCulture
    {
        /// <summary>The culture converters are handed: the current UI culture.</summary>
        public static System.Globalization.CultureInfo Current => System.Globalization.CultureInfo.CurrentUICulture;
    }
}
