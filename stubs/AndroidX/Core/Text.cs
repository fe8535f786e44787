// Stand-in for AndroidX: androidx.core (HtmlCompat).
using Android.Runtime;

namespace AndroidX.Core.Text
{
    [Register("androidx/core/text/HtmlCompat")]
    public sealed class HtmlCompat : Java.Lang.Object
    {
        public const int FromHtmlModeLegacy = 0;
        public const int FromHtmlModeCompact = 63;

        public static Android.Text.ISpanned FromHtml(string source, int flags) => Android.Text.Html.FromHtml(source, (Android.Text.FromHtmlOptions)flags);
    }
}
