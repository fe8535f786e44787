/*
 * Displays the terms text as a header and a list of page elements from TermsReadViewModel. Each
 * divider or HTML message element is drawn by the cell view the adapter map gives it. The list
 * reads PageElements at view creation, and the view model loads its data through LoadDataAsync
 * once attached.
 */
using System;
using System.Collections.Generic;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Areas.Personal.ROS;
using Gandalf.Droid.Areas.Personal.ROS.CellViews;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.Base;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.ViewModels;
using Gandalf.ViewModels.Common.Pages;
using Gandalf.Terms;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using AndroidX.ViewPager.Widget;
using Gandalf.Droid.Shared.ViewHelpers;

namespace Gandalf.Droid.Areas.More.Legal
{
    /// <summary>
    /// Hosted by the main activity in content_fragment; the third argument adds it to the back
    /// stack.
    /// </summary>
    [MvxFragmentPresentation(typeof(MainViewModel), Resource.Id.content_fragment, true)]
    [Register("gandalf.droid.areas.more.legal.TermsReadFragment")]
    public class TermsReadFragment : BaseSlideInOutFragment<TermsReadViewModel>
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            Activity.SetTheme(Resource.Style.AppTheme);
            base.OnCreateView(inflater, container, savedInstanceState);
            var layoutView = this.BindingInflate(Resource.Layout.personal_simple_list, null);
            var headerControl = layoutView.FindViewById<HeaderControl>(Resource.Id.header_layout);
            var listView = layoutView.FindViewById<MvxListView>(Resource.Id.main_listview);

            var set = this.CreateBindingSet<TermsReadFragment, TermsReadViewModel>();
            set.Bind(headerControl).To(vm => vm.Header);
            // Activates the header binding; the list is wired by hand below, not through this set.
            set.Apply();

            // DividerPageElementViewModel rows become DividerView, and
            // HtmlMessagePageElementViewModel rows become HtmlMessageControl.
            listView.Adapter = ROSListAdapter.Create(this.Context, (IMvxAndroidBindingContext)BindingContext, new Dictionary<Type, Type>
            {
                { typeof(DividerPageElementViewModel), typeof(DividerView) },
                { typeof(HtmlMessagePageElementViewModel), typeof(HtmlMessageControl) }
            });
            // This read needs ViewModel to be set before OnCreateView runs; the list keeps this
            // instance.
            listView.ItemsSource = ViewModel.PageElements;

            listView.SetBackgroundColor(SharedThemeManager.LightTheme.Background.ToDroidColor());
            // Given the background colour so scrolled rows are drawn against the same colour.
            listView.CacheColorHint = SharedThemeManager.LightTheme.Background.ToDroidColor();
            listView.DividerHeight = 0;
            listView.Divider = null;
            return layoutView;
        }

        public override async void OnViewModelSet()
        {
            base.OnViewModelSet();
            await ViewModel.LoadDataAsync();
        }
    }
}
