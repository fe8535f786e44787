/*
 * Builds the themed MvxListView used by ROS pages. It attaches a ROS list adapter, applies
 * background and divider settings, and binds items from the page's view model.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Gandalf.Common.Helpers;
using Gandalf.Droid.Areas.Personal.ROS;
using Gandalf.Droid.Extensions;
using Gandalf.ROS;
using Gandalf.ROS.Common;
using Gandalf.ViewModels.Common.Pages;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using System;
using System.Collections.Generic;

namespace Gandalf.Droid.Shared.Base
{
	public static class RosListHelper
    {
        public static View GenerateListView(Context context, IMvxAndroidBindingContext bindingContext, PageViewModelBase viewModel, Dictionary<Type, Type> viewModelsToViewsMapper)
        {
            // The adapter passed to the constructor is replaced on the next line by the one from
            // ROSListAdapter.Create.
            var resultListView = new MvxListView(context, null, new MvxAdapter(context, bindingContext));
            resultListView.Adapter = ROSListAdapter.Create(context, bindingContext, viewModelsToViewsMapper);
            resultListView.VerticalFadingEdgeEnabled = true;

            resultListView.SetBackgroundColor(SharedThemeManager.LightTheme.Background.ToDroidColor());
            resultListView.CacheColorHint = SharedThemeManager.LightTheme.Divider.ToDroidColor();
            resultListView.DividerHeight = 0;
            // Dividers are removed by setting zero height and no drawable.
            resultListView.Divider = null;
            resultListView.Id = Resource.Id.list;

            if (viewModel != null)
            {
                // Only ROS detail view models with PageViewModelInitArguments supply Items. Any
                // other page, including ones with other generic arguments, falls back to
                // PageElements. A null view model leaves ItemsSource unset.
                var baseViewModel = viewModel as ROSDetailsViewModel<PageViewModelInitArguments>;
                if (baseViewModel != null)
                    resultListView.ItemsSource = baseViewModel.Items;
                else
                    resultListView.ItemsSource = viewModel.PageElements;
            }

            return resultListView;
        }
    }
}
