/*
 * Sends every http or https link a WebView tries to open to an external ACTION_VIEW activity, with
 * any "localhost/" removed, and returns true so the WebView never loads it.
 */
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.Webkit;

namespace Gandalf.Droid.Shared.ViewControls.Base
{
    public class BrowserIntentWebViewClient : WebViewClient
    {
        public BrowserIntentWebViewClient() : base() { }

        public override bool ShouldOverrideUrlLoading(WebView view, string url) {
            if (url != null) {
                if ((url.StartsWith("http://")) || (url.StartsWith("https://"))) {
                    url = url.Replace("localhost/", "");
                    var uri = Android.Net.Uri.Parse(url);
                    view.Context.StartActivity(new Android.Content.Intent(Intent.ActionView, uri));
                    return true;
                }
            }

            // Null and non-web URLs stay in the WebView.
            return false;
        }
    }
}
