/*
 * Base fragment for pages whose content is a generated ROS list. OnCreateView returns a list built
 * by RosListHelper, using an optional view-model-to-view map from subclasses. The view model is
 * marked as on screen between OnResume and OnPause, and its data is loaded once the view model is
 * set.
 */
using Gandalf.Common.Helpers;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views.Fragments;
using System;

namespace Gandalf.Droid.Shared.Base
{
    public abstract class RosFragment<TViewModel>
        : MvxFragment<TViewModel>
        where TViewModel : Gandalf.ViewModels.Common.Pages.PageViewModelBase
    {
        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // The base view is created but not used; the generated list view replaces it.
            return RosListHelper.GenerateListView(Context, (IMvxAndroidBindingContext)BindingContext, this.ViewModel, GetViewModelToViewMapper());
        }

        protected virtual System.Collections.Generic.Dictionary<Type, Type> GetViewModelToViewMapper()
        {
            // Null means no type mapping is handed to the list adapter.
            return null;
        }

        public override void OnResume()
        {
            base.OnResume();
            ViewModel.IsOnScreen = true;
        }

        public override void OnPause()
        {
            // Cleared before base.OnPause, mirroring OnResume, which sets it after base.OnResume.
            ViewModel.IsOnScreen = false;
            base.OnPause();
        }

        /// <summary>
        /// Because this is async void, the caller does not wait for LoadDataAsync to finish.
        /// </summary>
        public override async void OnViewModelSet()
        {
            base.OnViewModelSet();
            await ViewModel.LoadDataAsync();
        }

        /// <summary>
        /// Re-declared with the concrete page view model type so that subclasses need no cast.
        /// </summary>
        public new TViewModel ViewModel
        {
            get
            {
                return base.ViewModel;
            }
            set
            {
                base.ViewModel = value;
            }
        }
    }
}
