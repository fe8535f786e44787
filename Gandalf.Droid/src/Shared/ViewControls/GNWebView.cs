/*
 * Shows HTML from an HtmlViewModel in a web view. Both the HtmlText binding's setter and
 * OnPrepareControl call UpdateWebContent, which prepends an optional font style, appends a line
 * break and loads the result.
 */
using Android.Content;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.ViewControls.Base;
using Gandalf.Droid.Cross.Bindings;
using Gandalf.ViewModels.Common;
using MvvmCross.Binding.BindingContext;

namespace Gandalf.Droid.Shared.ViewControls
{
    public class GNWebView : WebViewBase<GNWebView, HtmlViewModel>
    {
        private string _htmlText;

        public GNWebView(Context context) : base(context)
        {
        }

        protected override void OnPrepareControl(MvxFluentBindingDescriptionSet<GNWebView, HtmlViewModel> set)
        {
            set.Bind(this).For(v => v.HtmlText).To(vm => vm.Text.Text);
            set.Bind(this).For(v => v.BindTestIdentifier()).To(vm => vm.Text.UITestID);
            // Loads the current text immediately rather than waiting for the binding to push a
            // value.
            UpdateWebContent(ViewModel.Text.Text);
        }

        public string HtmlText
        {
            get => _htmlText;
            set { this.SetProperty(ref _htmlText, value, UpdateWebContent); }
        }

        private void UpdateWebContent(string text)
        {
            // The font check is case-insensitive through ToUpper. A Roboto title font needs no
            // style; any other font gets an @font-face rule that loads a bundled asset font for
            // the whole body.
            var style = SharedThemeManager.DarkTheme.FontStyles.Title.FullName.ToUpper().Contains("ROBOTO")
                ? ""
                : "<style type=\"text/css\">@font-face {font-family: MyFont;src: url(\"file:///android_asset/fonts/FSElliotPro-Regular.otf\")}body,* {font-family: MyFont; font-size: medium;}</style>";
            LoadDataWithBaseURL(@"http://localhost/", style + text + @" <br />", "text/html; charset=utf-8", "UTF-8",
                "");
            // A new client instance is set after every load.
            SetWebViewClient(new BrowserIntentWebViewClient());
        }
    }
}
