/*
 * Builds the privacy policy screen as a header bound to PrivacyPolicyViewModel.Header over a list
 * of page elements. The list adapter renders divider elements as DividerView and HTML message
 * elements as HtmlMessageControl. It reads the view model's PageElements when the view is created,
 * and LoadDataAsync is awaited after the view model is set.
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

namespace Gandalf.Droid.Areas.More.Legal
{
    /// <summary>
    /// Shown in the main activity's content_fragment container and pushed onto the back stack.
    /// </summary>
    [MvxFragmentPresentation(typeof(MainViewModel), Resource.Id.content_fragment, true)]
    [Register("gandalf.droid.areas.more.legal.PrivacyPolicyFragment")]
    public class PrivacyPolicyFragment : BaseSlideInOutFragment<PrivacyPolicyViewModel>
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Applied before inflation so the inflated views take AppTheme's attributes.
            Activity.SetTheme(Resource.Style.AppTheme);
            base.OnCreateView(inflater, container, savedInstanceState);
            var layoutView = this.BindingInflate(Resource.Layout.personal_simple_list, null);
            var headerControl = layoutView.FindViewById<HeaderControl>(Resource.Id.header_layout);
            var listView = layoutView.FindViewById<MvxListView>(Resource.Id.main_listview);

            var set = this.CreateBindingSet<PrivacyPolicyFragment, PrivacyPolicyViewModel>();
            set.Bind(headerControl).To(vm => vm.Header);
            set.Apply();

            // The dictionary decides which cell view each page-element view-model type gets; only
            // these two types are mapped.
            listView.Adapter = ROSListAdapter.Create(this.Context, (IMvxAndroidBindingContext)BindingContext, new Dictionary<Type, Type>
            {
                { typeof(DividerPageElementViewModel), typeof(DividerView) },
                { typeof(HtmlMessagePageElementViewModel), typeof(HtmlMessageControl) }
            });
            // Set directly, not through the binding set, so a later replacement of PageElements
            // does not reach the list; ViewModel must be non-null here.
            listView.ItemsSource = ViewModel.PageElements;

            listView.SetBackgroundColor(SharedThemeManager.LightTheme.Background.ToDroidColor());
            listView.CacheColorHint = SharedThemeManager.LightTheme.Background.ToDroidColor();
            // Zero height and no drawable remove the separators between rows.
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
