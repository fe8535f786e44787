/*
 * A generic page activity that binds a shared header and footer to the page view model. It picks
 * the header model in a fixed order: a wizard status model, then a Header model, then a header
 * built from the title. It mirrors the footer's sort button into the header. When another page
 * model is shown, it rebinds both bars and takes over that page's footer button list, watching it
 * through a weak subscription. IsOnScreen is set true once the view model is set and false on
 * pause or back.
 */
using Android.OS;
using Android.Views;
using Gandalf.Classes;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.ViewHolders;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Factories;
using Gandalf.ViewModels.Common.Pages;
using Microsoft.Extensions.Logging;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.ViewModels;
using MvvmCross.WeakSubscription;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Gandalf.Droid.Shared.Activities;
using Gandalf.Cross.Events;
using Gandalf.Droid.Shared.ViewControls;
using MvvmCross;
using GandalfConstants = Gandalf.Constants;
using Gandalf.Constants;
using Gandalf.ViewModels.Common.Enums;

namespace Gandalf.Droid.Shared.Base
{
    public abstract class RosActivity<T> : NavigationActivity<T> where T : PageViewModelBase
	{
		/// <summary>
		/// Weak subscription to the collection currently held in _buttonList. It is disposed before
		/// every resubscribe, so only one collection drives header updates at a time.
		/// </summary>
		MvxNotifyCollectionChangedEventSubscription _buttonListListener;
		ObservableCollection<ToolbarButtonViewModel> _buttonList;

		protected override void OnCreate(Bundle bundle)
		{
			// Window features must be requested before any content is added, so this comes ahead
			// of base.OnCreate.
			Window.RequestFeature(WindowFeatures.ContentTransitions);
			base.OnCreate(bundle);
			Window.DecorView.SetBackgroundColor(SharedThemeManager.LightTheme.Background.ToDroidColor());


			// A null Title gives a header without text; the checks below pick the model shown.
			HeaderViewModel headerViewModel =
				HeaderViewModelFactory.CreateHeader(ViewModel.Title?.Text, ColorStyles.Light);

            // The first non-null source wins. The wizard status and Header models keep their own
            // objects and only take the factory's title and colours. A title alone binds the
            // factory-built header itself.
            if (ViewModel.WizardStatusViewModel != null)
            {
                var statusModel = ViewModel.WizardStatusViewModel;
                statusModel.Title = headerViewModel.Title;
                statusModel.BorderColor = headerViewModel.BorderColor;
                statusModel.FillColor = headerViewModel.FillColor;
                _header.DataContext = statusModel;
                _header.Status.DataContext = statusModel;
            }
            else if (ViewModel.Header != null)
            {
                var statusModel = ViewModel.Header;
                statusModel.Title = headerViewModel.Title;
                statusModel.BorderColor = headerViewModel.BorderColor;
                statusModel.FillColor = headerViewModel.FillColor;
                _header.DataContext = statusModel;
            }
			else if (ViewModel.Title != null)
			{
				headerViewModel.Title = ViewModel.Title;
				_header.DataContext = headerViewModel;
			}

            // A sort-type footer button also appears in the header's button list, which casts the
            // header's current data context to HeaderViewModel.
            var refreshButton = ViewModel.Footer.ButtonList.FirstOrDefault(x => x.ButtonType == ToolbarButtonType.SortButton);
            if (refreshButton != null)
            {
                ((HeaderViewModel)_header.DataContext).ButtonList.Add(refreshButton);
            }

            _footer.DataContext = ViewModel.Footer;
		}

		protected override View GetFirstContentViewToInject()
		{
			return RosListHelper.GenerateListView(this, (IMvxAndroidBindingContext)BindingContext, ViewModel, GetViewModelToViewMapper());
		}

		/// <summary>
		/// Runs when another view model is shown. Nothing changes if there is no footer or the
		/// model is not a PageViewModelBase.
		/// </summary>
		protected override void UpdateFooterButtonsWithViewModel(IMvxViewModel viewModel)
		{
			if (_footer == null || !(viewModel is PageViewModelBase pageViewModel))
				return;

			_footer.DataContext = pageViewModel.Footer;

            if (pageViewModel.WizardStatusViewModel != null)
            {
                _header.Status.Visibility = pageViewModel.WizardStatusViewModel.ShowView
                    ? ViewStates.Visible
                    : ViewStates.Gone;

                // The page title replaces the wizard title only when its inner text is non-blank.
                // For example, a title whose text is "  " keeps the existing wizard title.
                if (pageViewModel.Title != null && pageViewModel.Title.Text != null &&  !string.IsNullOrWhiteSpace(pageViewModel.Title.Text.Text))
                {
                    pageViewModel.WizardStatusViewModel.Title = pageViewModel.Title;
                }

                _header.DataContext = pageViewModel.WizardStatusViewModel;
                // Status gets a data context only the first time. Later wizard pages rebind the
                // header but leave Status on the model it already has.
                if (_header.Status.DataContext == null)
                {
                    _header.Status.DataContext = pageViewModel.WizardStatusViewModel;
                }
            }
            else if (pageViewModel.Header != null)
            {
                if (pageViewModel.Title != null && pageViewModel.Title.Text != null && !string.IsNullOrWhiteSpace(pageViewModel.Title.Text.Text))
                {
                    pageViewModel.Header.Title = pageViewModel.Title;
                }

                _header.DataContext = pageViewModel.Header;
            }
            else if (ViewModel.Title != null)
            {
                var headerContext = _header.DataContext as HeaderViewModel;
                headerContext.Title = ViewModel.Title;
                _header.DataContext = headerContext;
            }

            // Assigning through the property hands ConfigureBindingAndEvents to SetProperty as the
            // callback, which resubscribes to the new list and updates the header's sort button.
            ButtonList = pageViewModel.Footer.ButtonList;
        }

		protected override void OnPause()
		{
			// Sets the transition animations used as this activity leaves the foreground.
			OverridePendingTransition(Resource.Animation.activity_anim_open_enter, Resource.Animation.activity_anim_open_exit);
			ViewModel.IsOnScreen = false;
			base.OnPause();
		}

		public override void OnBackPressed()
		{
            ViewModel.IsOnScreen = false;
			base.OnBackPressed();
		}

        /// <summary>
        /// IsOnScreen is set before loading starts. Because the method is async void, the lifecycle
        /// call returns as soon as the await begins.
        /// </summary>
        protected async override void OnViewModelSet()
        {
            base.OnViewModelSet();
            ViewModel.IsOnScreen = true;
            await ViewModel.LoadDataAsync();
        }

        /// <summary>
        /// Drops the old subscription first so a previous collection can no longer change the
        /// header. A null list leaves no subscription, and BindButtonList then removes the sort
        /// button.
        /// </summary>
        void ConfigureBindingAndEvents(ObservableCollection<ToolbarButtonViewModel> buttonList)
        {
            _buttonListListener?.Dispose();
            _buttonListListener = null;
            if (buttonList != null)
                _buttonListListener = buttonList.WeakSubscribe(OnButtonsCollectionChanged);

            BindButtonList();
        }

        void OnButtonsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => BindButtonList();

        /// <summary>
        /// Adds the sort button to the header only if none is there yet, so repeated collection
        /// changes do not duplicate it. Otherwise it removes the header's sort button.
        /// </summary>
        void BindButtonList()
        {
            var refreshButton = _buttonList?.FirstOrDefault(x => x.ButtonType == ToolbarButtonType.SortButton);
            if (refreshButton != null)
            {
                var headerVM = _header.DataContext as HeaderViewModel;
                if (!headerVM.ButtonList.Any(x => x.ButtonType == ToolbarButtonType.SortButton))
                    headerVM.ButtonList.Add(refreshButton);
            }
            else
            {
                _header.ButtonList.Remove(_header.ButtonList.FirstOrDefault(x => x.ButtonType == ToolbarButtonType.SortButton));
            }
        }

        #region Properties

        public ObservableCollection<ToolbarButtonViewModel> ButtonList
        {
            get => _buttonList;
            set => this.SetProperty(ref _buttonList, value, ConfigureBindingAndEvents);
        }

        public bool ShowSpinnerOnLastButton { get; set; }
        /// <summary>
        /// The getter always returns false, so this acts as a command. True shows a spinner and
        /// false hides it, on the first right-aligned button of the footer when
        /// ShowSpinnerOnLastButton is set, or of the header otherwise. With no ViewModel or no such
        /// button, nothing happens.
        /// </summary>
        public bool ShowSpinner
        {
            get => false;
            set
            {
                if (ViewModel == null)
                {
                    return;
                }

                if (value)
                {
                    ButtonControl buttonControl = null;
                    if (ShowSpinnerOnLastButton)
                    {
                        buttonControl =
                            _footer.ButtonViews.FirstOrDefault(x => x.HorizontalAlignment == Alignment.Right);
                    }
                    else
                    {
                        buttonControl = _header.ButtonViews.FirstOrDefault(x => x.HorizontalAlignment == Alignment.Right);
                    }
                    if (buttonControl == null)
                    {
                        return;
                    }
                    buttonControl.ShowSpinner(0.2f);
                }
                else
                {
                    ButtonControl buttonControl = null;
                    if (ShowSpinnerOnLastButton)
                    {
                        buttonControl = _footer.ButtonViews.FirstOrDefault(x => x.HorizontalAlignment == Alignment.Right);
                    }
                    else
                    {
                        buttonControl = _header.ButtonViews.FirstOrDefault(x => x.HorizontalAlignment == Alignment.Right);
                    }
                    if (buttonControl == null)
                    {
                        return;
                    }
                    buttonControl.HideSpinner();
                }
            }
        }
        #endregion Properties

        /// <summary>
        /// Subclasses may return a map from item view model types to view types, which is passed to
        /// RosListHelper when the list view is generated. The base returns null.
        /// </summary>
        protected virtual Dictionary<Type, Type> GetViewModelToViewMapper()
	    {
		    return null;
	    }
    }
}
