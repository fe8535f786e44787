/*
 * Presents the support page as a header from SupportViewModel and a list of its page elements. The
 * adapter maps divider and HTML message element types to their cell views. The list is given
 * PageElements directly when the view is made, and LoadDataAsync is awaited after the view model
 * is attached.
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
using Gandalf.ViewModels.More;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using AndroidX.ViewPager.Widget;
using Gandalf.Droid.Shared.ViewHelpers;

namespace Gandalf.Droid.Areas.More
{
    /// <summary>
    /// Placed into content_fragment of the main activity and added to the back stack.
    /// </summary>
    [MvxFragmentPresentation(typeof(MainViewModel), Resource.Id.content_fragment, true)]
    [Register("gandalf.droid.areas.more.SupportFragment")]
    public class SupportFragment : BaseSlideInOutFragment<SupportViewModel>
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Themed before inflating so the inflated views read AppTheme attributes.
            Activity.SetTheme(Resource.Style.AppTheme);
            base.OnCreateView(inflater, container, savedInstanceState);
            var layoutView = this.BindingInflate(Resource.Layout.personal_simple_list, null);
            var headerControl = layoutView.FindViewById<HeaderControl>(Resource.Id.header_layout);
            var listView = layoutView.FindViewById<MvxListView>(Resource.Id.main_listview);

            var set = this.CreateBindingSet<SupportFragment, SupportViewModel>();
            set.Bind(headerControl).To(vm => vm.Header);
            set.Apply();

            // Element types not in this map have no cell view given here; adding a pair is how a
            // new kind of element gets a row.
            listView.Adapter = ROSListAdapter.Create(this.Context, (IMvxAndroidBindingContext)BindingContext, new Dictionary<Type, Type>
            {
                { typeof(DividerPageElementViewModel), typeof(DividerView) },
                { typeof(HtmlMessagePageElementViewModel), typeof(HtmlMessageControl) }
            });
            // Not bound, so only the collection present at this moment reaches the list.
            listView.ItemsSource = ViewModel.PageElements;

            listView.SetBackgroundColor(SharedThemeManager.LightTheme.Background.ToDroidColor());
            listView.CacheColorHint = SharedThemeManager.LightTheme.Background.ToDroidColor();
            listView.DividerHeight = 0;
            // With no divider drawable and zero height, rows sit flush; spacing comes from
            // DividerView rows.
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
