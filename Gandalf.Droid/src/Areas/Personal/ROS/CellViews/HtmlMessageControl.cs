/*
 * Shows a message as HTML in a web view control bound to an HtmlMessagePageElementViewModel.
 * Changing HtmlText, or preparing the bindings, reloads the page with an optional font style block
 * in front of the text. The same load also scrolls any attached parent list back to the top and
 * sets a fresh web view client. While measuring, the control asks the consent view model to
 * re-evaluate its size once content has height, and it shrinks to its bottom padding when the text
 * is blank.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using Gandalf.Droid.Cross.Bindings;
using Gandalf.ViewModels.Common.Pages;
using Gandalf.Droid.Shared.ViewControls.Base;

namespace Gandalf.Droid.Areas.Personal.ROS.CellViews
{
    public class HtmlMessageControl : WebViewBase<HtmlMessageControl, HtmlMessagePageElementViewModel>
    {
        /// <summary>
        /// Bottom padding in pixels, also used as the whole height when the text is blank.
        /// </summary>
        int _topBottomPadding;
        /// <summary>
        /// Null until SetParent is called, and scrolling is skipped while it stays null.
        /// </summary>
        ListView _listViewParent;
        string _htmlText;

        public HtmlMessageControl(Context context) : base(context)
        { Initialize(); }

        public HtmlMessageControl(Context context, IAttributeSet attrs) : base(context, attrs)
        { Initialize(); }

        public HtmlMessageControl(Context context,
            IAttributeSet attrs,
            int defStyle) : base(context, attrs, defStyle)
        { Initialize(); }

        void Initialize()
        {
            var sideMargin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 10, Context.Resources.DisplayMetrics);
            _topBottomPadding = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 4, Context.Resources.DisplayMetrics);
            SetPadding(sideMargin, 0, sideMargin, _topBottomPadding);
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            // ContentHeight stays 0 until the loaded HTML has a rendered height, so EvaluateSize
            // only runs after content exists.
            if (ContentHeight > 0 && ViewModel != null && ViewModel.BaseConsentViewModel != null)
                ViewModel.BaseConsentViewModel.EvaluateSize();

            // With a bound model but blank text, the height drops to the 4 dp bottom padding, so
            // the row takes little space.
            if (DataContext != null && string.IsNullOrWhiteSpace(HtmlText))
            {
                SetMeasuredDimension(MeasuredWidth, _topBottomPadding);
            }
        }

        protected override void OnPrepareControl(MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet
            <HtmlMessageControl, HtmlMessagePageElementViewModel> set)
        {
            set.Bind(this).For(v => v.HtmlText).To(vm => vm.Message.Text.Text);
            set.Bind(this).For(v => v.BindTestIdentifier()).To(vm => vm.Message.Text.UITestID);
            set.Bind(this).For("TextColor").To(vm => vm.Message.CurrentColor);
            set.Bind(this).For("BackgroundColor").To(vm => vm.BackgroundColor);
            // This loads the current text right away instead of waiting for the HtmlText binding;
            // ViewModel must already be set when bindings are prepared.
            UpdateWebContent(ViewModel.Message.Text.Text);
        }

        public string HtmlText
        {
            get => _htmlText;
            // SetProperty stores the value and passes it to UpdateWebContent, so each bound change
            // reloads the page.
            set => this.SetProperty(ref _htmlText, value, UpdateWebContent);
        }

        void UpdateWebContent(string text)
        {
            // The uppercased title font name is checked for ROBOTO; if it matches, no style is
            // added, and otherwise an @font-face rule from the app's asset fonts is applied to
            // every element at medium size.
            var style = SharedThemeManager.DarkTheme.FontStyles.Title.FullName.ToUpper().Contains("ROBOTO")
                ? ""
                : "<style type=\"text/css\">@font-face " + "{font-family: MyFont;" + "src: url(\"file:///android_asset/fonts/FSElliotPro-Regular.otf\")}" + "body,* {font-family: MyFont; font-size: medium;}" + "</style>";
            // The style block goes in front of the message text, and relative references in the
            // HTML resolve against the given base URL.
            LoadDataWithBaseURL("http://localhost/", style + text, "text/html; charset=utf-8", "UTF-8", "");
            ScrollToTop();
            // A new client instance is set on each content update.
            SetWebViewClient(new BrowserIntentWebViewClient());
        }

        /// <summary>
        /// Attaching the list scrolls it to the top at once as well as after each later reload.
        /// </summary>
        public void SetParent(ListView listViewParent)
        {
            _listViewParent = listViewParent;
            ScrollToTop();
        }

        void ScrollToTop()
        {
            _listViewParent?.SmoothScrollToPosition(0);
        }
    }
}
