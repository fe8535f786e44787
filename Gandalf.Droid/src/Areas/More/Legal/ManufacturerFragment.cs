/*
 * Shows the manufacturer page as a header plus a list of page elements from ManufacturerViewModel.
 * The list adapter turns divider and HTML message elements into DividerView and HtmlMessageControl
 * rows. The list takes the view model's PageElements at view creation, and LoadDataAsync is
 * awaited once the view model is attached.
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
    /// Opened inside the main activity's content_fragment container and added to the back stack.
    /// </summary>
    [MvxFragmentPresentation(typeof(MainViewModel), Resource.Id.content_fragment, true)]
    [Register("gandalf.droid.areas.more.legal.ManufacturerFragment")]
    public class ManufacturerFragment : BaseSlideInOutFragment<ManufacturerViewModel>
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            Activity.SetTheme(Resource.Style.AppTheme);
            base.OnCreateView(inflater, container, savedInstanceState);
            var layoutView = this.BindingInflate(Resource.Layout.personal_simple_list, null);
            var headerControl = layoutView.FindViewById<HeaderControl>(Resource.Id.header_layout);
            var listView = layoutView.FindViewById<MvxListView>(Resource.Id.main_listview);


            var set = this.CreateBindingSet<ManufacturerFragment, ManufacturerViewModel>();
            set.Bind(headerControl).To(vm => vm.Header);
            set.Apply();

            // Maps each element view-model type to the cell view that renders it; other element
            // types have no entry here.
            listView.Adapter = ROSListAdapter.Create(this.Context, (IMvxAndroidBindingContext)BindingContext, new Dictionary<Type, Type>
            {
                { typeof(DividerPageElementViewModel), typeof(DividerView) },
                { typeof(HtmlMessagePageElementViewModel), typeof(HtmlMessageControl) }
            });
            // Assigned once rather than bound, so the list shows this collection instance;
            // ViewModel must already be set here.
            listView.ItemsSource = ViewModel.PageElements;
            listView.SetBackgroundColor(SharedThemeManager.LightTheme.Background.ToDroidColor());
            // Matches the background so scrolling rows blend with it.
            listView.CacheColorHint = SharedThemeManager.LightTheme.Background.ToDroidColor();
            // Both are cleared so rows have no separator lines; separation comes from DividerView
            // rows instead.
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
