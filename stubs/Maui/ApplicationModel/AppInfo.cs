// Stand-in for Microsoft.Maui Essentials: Microsoft.Maui.ApplicationModel.AppInfo and FeatureNotSupportedException.
using System;

namespace Microsoft.Maui.ApplicationModel
{
    public static class AppInfo
    {
        /// <summary>Raised each time the app asks for its settings page to be opened.</summary>
        public static event EventHandler SettingsUIShown;

        public static void ShowSettingsUI() => SettingsUIShown?.Invoke(null, EventArgs.Empty);
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException() { }
        public FeatureNotSupportedException(string message) : base(message) { }
    }
}
