/*
 * Shows an about/legal screen. It inflates a themed layout, binds the header to the view model,
 * and fills a list of page elements through an adapter that maps each element view model type to a
 * cell view. A hidden gesture counts rapid taps on the header and can run the view model's command
 * for user logging settings. Page data is loaded asynchronously once the view model is set, and
 * the list shows it through its ItemsSource.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.Activity;
using Gandalf.Droid.Areas.Personal.ROS.CellViews;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.Base;
using Gandalf.Extensions;
using Gandalf.Transformers;
using Gandalf.ViewModels;
using Gandalf.ViewModels.Common.Pages;
using Gandalf.ViewModels.Terms;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Attributes;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;
using System.Collections.Generic;
using Gandalf.Droid.Areas.Personal.ROS;
using Gandalf.Droid.Shared.ViewControls;
using AndroidX.AppCompat.Widget;
using Google.Android.Material.Button;
using MvvmCross.Commands;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Localization;
using Android.App;
using MvvmCross;
using Android.Graphics;
using Android.Util;
using Android.Content;

namespace Gandalf.Droid.Areas.More
{
    /// <summary>
    /// Presented in MainViewModel's main content container and added to the back stack.
    /// </summary>
    [MvxFragmentPresentation(typeof(MainViewModel), Resource.Id.MainViewContentContainer, true)]
    [Register("gandalf.droid.areas.more.AboutFragment")]
    public class AboutFragment : BaseSlideInOutFragment<AboutViewModel>
    {
        /// <summary>
        /// Starts at the file-time epoch, so the first tap is far from it and only resets the
        /// count.
        /// </summary>
        private DateTime lastClick = DateTime.FromFileTime(0);
        private int clickCount;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The theme is set before inflation so that the views inflated below pick it up.
            this.Activity.SetTheme(Resource.Style.Action_Modal_Theme);
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.fragment_legal_information, null);
            var header = view.FindViewById<HeaderControl>(Resource.Id.headerTitleBar);
            var listView = view.FindViewById<MvxListView>(Resource.Id.legalItemsList);

            var bindingSet = this.CreateBindingSet<AboutFragment, AboutViewModel>();
            bindingSet.Bind(header).To(vm => vm.Header);
            bindingSet.Apply();

            header.Click += HandleClickOnHeader;

            // Element view models of these two types are drawn with the mapped views.
            var adapter = ROSListAdapter.Create(Context, (IMvxAndroidBindingContext)BindingContext, new Dictionary<Type, Type> {
                        { typeof(DividerPageElementViewModel), typeof(DividerView) },
                        { typeof(HtmlMessagePageElementViewModel), typeof(HtmlMessageControl) },
                    });
            listView.Adapter = adapter;
            listView.ItemsSource = ViewModel.PageElements;
            listView.SetBackgroundColor(SharedThemeManager.LightTheme.Background.ToDroidColor());
            listView.CacheColorHint = SharedThemeManager.LightTheme.Background.ToDroidColor();
            // A zero height and a null divider remove the separators between rows.
            listView.DividerHeight = 0;
            listView.Divider = null;

            return view;
        }

        /// <summary>
        /// A tap continues a streak only if it comes within 700 ms of the previous tap; a slower
        /// tap resets the count to zero. The first tap of a streak only resets the count, so the
        /// command runs on the sixth quick tap, when the count reaches 5. Later taps in the same
        /// streak push the count past 5 and don't fire again.
        /// </summary>
        private void HandleClickOnHeader(object source, EventArgs e)
        {
            DateTime now = DateTime.Now;
            if (now.Subtract(lastClick).TotalMilliseconds < 700)
            {
                clickCount++;
                if ((clickCount == 5) && (ViewModel != null))
                {
                    if (ViewModel.ShowUserLoggingSettings.CanExecute())
                        ViewModel.ShowUserLoggingSettings.Execute();
                }
            }
            else
            {
                clickCount = 0;
            }

            lastClick = now;

        }

        /// <summary>
        /// Because this is async void, the caller does not wait for LoadDataAsync to finish.
        /// </summary>
        public override async void OnViewModelSet()
        {
            base.OnViewModelSet();
            await ViewModel.LoadDataAsync();
        }

    }
}
