/*
 * Follows the scrolling of a list that contains a web view and keeps the page view model's
 * IsScrollNecesarry and IsScrollAtBottom in step with whether the list can still scroll down.
 * OnEvaluateViewSize marks newly sized content, so the next scroll check clears the at-bottom
 * state.
 */
using System;
using Android.Runtime;
using Android.Webkit;
using Android.Widget;
using Gandalf.Droid.Extensions;
using Gandalf.ViewModels.Common.Pages;

namespace Gandalf.Droid.Areas.Consent.Tools
{
    public class ConsentWebViewHelper : Java.Lang.Object, AbsListView.IOnScrollListener
    {
        PageViewModelBase _viewModel;
        bool newContent;

        public ConsentWebViewHelper(PageViewModelBase viewModel)
        {
            _viewModel = viewModel;
        }

        public void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
        {
            var webView = view.FindWebViewInList();
            // Nothing is updated until the list holds a web view that has been measured with a
            // non-zero height.
            if (!IsWebViewReady(webView))
                return;

            if (view.CanScrollList(1))
            {
                _viewModel.IsScrollNecesarry = true;

                // The newContent flag is used once: after new content, the first scroll that still
                // has room below clears IsScrollAtBottom.
                if (newContent)
                {
                    _viewModel.IsScrollAtBottom = false;
                    newContent = false;
                }
            }
            else
            {
                _viewModel.IsScrollNecesarry = false;
            }
        }

        public void OnScrollStateChanged(AbsListView view, [GeneratedEnumAttribute] ScrollState scrollState)
        {
            // A scroll counts as reaching the bottom only when it comes to rest with no room left
            // below.
            if (!view.CanScrollList(1) && scrollState == ScrollState.Idle)
                _viewModel.IsScrollAtBottom = true;
        }

        public void OnEvaluateViewSize(object sender, EventArgs e)
        {
            newContent = true;
        }

        private bool IsWebViewReady(WebView webView)
            => webView != null && webView.MeasuredHeight > 0;
    }
}
