// Stand-in for Microsoft.Maui Essentials: Microsoft.Maui.ApplicationModel.AppInfo and FeatureNotSupportedException.
using System;

namespace Microsoft.Maui.ApplicationModel
{
    public static class AppInfo
    {
        /// <summary>Opens the system page of the app's settings (an intent outside the app).</summary>
        public static void ShowSettingsUI()
        {
            var context = Android.App.Application.Context;
            var intent = new Android.Content.Intent("android.settings.APPLICATION_DETAILS_SETTINGS", Android.Net.Uri.Parse("package:" + context.PackageName))
                .AddFlags(Android.Content.ActivityFlags.NewTask);
            context.StartActivity(intent);
        }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException() { }
        public FeatureNotSupportedException(string message) : base(message) { }
    }
}
