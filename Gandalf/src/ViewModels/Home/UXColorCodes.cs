using CyveZo.App.Model;
using MvvmCross.ViewModels;
using MvvmCross.Commands;
using Gandalf.Managers;
using Gandalf.ViewModels.Common;
using Gandalf.Classes;
using Gandalf.Extensions;
using Gandalf.Views.Theming;
using CyveZo.App.Common;
using MvvmCross.Navigation;
using CyveZo.App.Tracking.Gandalf.Events;

namespace Gandalf.ViewModels.Home
{
    /// <summary>
    /// Colors for hearing-aid mix-in states.
    /// </summary>
    public class UXColorCodes
    {
        /// <summary>
        /// Returns a PelnoDor for the specified mix in type
        /// </summary>
        public static PelnoDor FromMixInTypeBrand(HIMixInState state)
        {
            // This always returns the dark theme brand color. The state parameter is not used.
            return SharedThemeManager.DarkTheme.Brand;
        }

        /// <summary>
        /// Returns a PelnoDor for the specified mix in type
        /// </summary>
        public static PelnoDor FromMixInType(HIMixInState state)
        {
            // This always returns the dark theme streamer slider color, whatever the state is.
            return SharedThemeManager.DarkTheme.SliderStreamer;
        }
    }
}
