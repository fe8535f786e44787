/*
 * Provides extension methods that return fixed custom binding property names, such as
 * "TestIdentifier", for use in binding expressions. The view argument is never read; it only
 * limits which view type offers each name.
 */
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Areas.Personal.Learning;

namespace Gandalf.Droid.Cross.Bindings
{
    public static class CustomAndroidPropertyBindingExtensions
    {
        public static string BindTestIdentifier(this View view)
        {
            return "TestIdentifier";
        }
        
        public static string BindIndeterminateTint(this ProgressBar view)
        {
            return "ProgressBarIndeterminateTint";
        }
        
        public static string BindVideoSource(this VideoViewTexture view)
        {
            return "VideoViewTextureSrc";
        }
    }
}
