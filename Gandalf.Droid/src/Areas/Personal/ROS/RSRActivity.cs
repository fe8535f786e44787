/*
 * Hosts a sequence of fragment pages and keeps the shared header and footer in step with the
 * current page view model. The first page type shown is remembered: back from any other page pops
 * a fragment when the activity view model allows it, while back from the first page, or when going
 * back is refused, closes the activity if allowed. Page changes and closing are reported to the
 * main-thread dispatcher when it implements IGNViewDispatcher. The footer's button list is watched
 * so its ObrirexCenter button is mirrored into the header.
 */
using System.Linq;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views.Fragments;
using Android.App;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Areas.Personal.ROS;
using Android.OS;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.Activities;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.ROS.InstallRfx;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Pages;
using Gandalf.ViewModels.Droid;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Java.Lang;
using MvvmCross.WeakSubscription;

namespace Gandalf.Droid.Areas.Personal.ROS
{
    public class RSRActivity : NavigationActivity<DroidActivityViewModel>
    {
        MvxNotifyCollectionChangedEventSubscription _buttonListListener;
        Type _firstShownViewModel;
        ObservableCollection<ToolbarButtonViewModel> _buttonList;

        protected override void OnCreate(Bundle bundle)
        {
            // Saved state is dropped before the base call, so the base never sees a bundle to
            // restore from.
            bundle = null;
            base.OnCreate(bundle);
        }

        protected override void OnFragmentChangedEvent(object sender, IMvxViewModel viewModel)
        {
            if (viewModel == null) return;

            base.OnFragmentChangedEvent(sender,viewModel);
            // After the base handles the change, the dispatcher gets this activity's view model
            // and the new page's view model type.
            if (MvxSingleton<IMvxMainThreadDispatcher>.Instance is IGNViewDispatcher uiDispatcher)
                uiDispatcher.OnDroidNextPressed(ViewModel, viewModel.GetType());
        }

        protected override void OnFragmentChanging(object sender, MvxFragment fragment)
        {
            if(fragment == null) return;
            // Records only the first page type shown. Back navigation then closes the activity
            // from that page instead of popping it.
            // Details shown as the first page get their close X, the way out of the activity.
            if (_firstShownViewModel == null) (fragment.ViewModel as Gandalf.ROS.RSRDetailsViewModel)?.ShowCloseButton();
            _firstShownViewModel ??= fragment?.ViewModel.GetType();
            base.OnFragmentChanging(sender, fragment);
        }

        protected override void OnPause()
        {
            OverridePendingTransition(Resource.Animation.activity_anim_open_enter, Resource.Animation.activity_anim_open_exit);
            base.OnPause();
        }

        protected override void OnFragmentPopped(object sender, MvxFragment mvxFragment)
        {
            base.OnFragmentPopped(sender, mvxFragment);
            // Once popping empties the back stack there is no page left, so the activity finishes.
            if (SupportFragmentManager.BackStackEntryCount == 0)
            {
                Finish();
            }
        }

        public override void OnBackPressed()
        {
            var fragmentTypeToHide = FindCurrentMvxFragment().ViewModel.GetType();
            // A non-first page pops only when CanGoBack agrees; otherwise, and always on the first
            // page, control falls to the close check. If CanClose also refuses, the back press
            // does nothing.
            if (fragmentTypeToHide != _firstShownViewModel && ViewModel.CanGoBack(GetROSViewModel()))
            {
                base.OnBackPressed();
                return;
            }
            if (ViewModel.CanClose(GetROSViewModel())) 
            {
                // The dispatcher hears about the page being left before Finish.
                if (MvxSingleton<IMvxMainThreadDispatcher>.Instance is IGNViewDispatcher uiDispatcher && fragmentTypeToHide != null)
                    uiDispatcher.OnDroidBackPressed(ViewModel, fragmentTypeToHide);
                Finish();
            }
        }

        PageViewModelBase GetROSViewModel()
        {
            var mvxFragment = FindCurrentMvxFragment();
            // IsCurrentMvxFragmentValid returns false in every case, so this line never returns;
            // the result is the current fragment's view model as PageViewModelBase, or null if it
            // is another type.
            if (IsCurrentMvxFragmentValid(mvxFragment)) return null;
            return mvxFragment.ViewModel as PageViewModelBase;
        }

        MvxFragment FindCurrentMvxFragment()
        {
            // The last non-null fragment in the manager counts as the current page; null when it
            // isn't an MvxFragment.
            return SupportFragmentManager.Fragments.LastOrDefault(x => x != null) as MvxFragment;
        }

        bool IsCurrentMvxFragmentValid(MvxFragment mvxFragment)
        {
            if (mvxFragment != null) _ = mvxFragment.ViewModel;

            return false;
        }

        protected override void UpdateFooterButtonsWithViewModel(IMvxViewModel viewModel)
        {
            if (_footer == null) return;

            // Only page view models drive header and footer; anything else leaves them unchanged.
            if (!(viewModel is PageViewModelBase pageViewModel)) return;
            
                _footer.DataContext = pageViewModel.Footer;
            
            if (pageViewModel.WizardStatusViewModel != null)
            {
                _header.Status.Visibility = pageViewModel.WizardStatusViewModel.ShowView ? ViewStates.Visible : ViewStates.Gone;
                // A non-blank page title replaces the wizard status title; a blank or missing one
                // keeps the existing title.
                if (pageViewModel.Title != null && pageViewModel.Title.Text !=
                    null && !string.IsNullOrWhiteSpace(pageViewModel.Title.Text.Text))
                    pageViewModel.WizardStatusViewModel.Title = pageViewModel.Title;
                
                _header.DataContext = pageViewModel.WizardStatusViewModel;

                // The status keeps its first data context; only InstallGuideViewModel pages
                // replace it once set.
                if (_header.Status.DataContext == null)
                    _header.Status.DataContext = pageViewModel.WizardStatusViewModel;
                else if (pageViewModel is InstallGuideViewModel)
                    _header.Status.DataContext = pageViewModel.WizardStatusViewModel;
            } else if (pageViewModel.Header != null)
            {
                if (pageViewModel.Title != null && pageViewModel.Title.Text !=
                    null && !string.IsNullOrWhiteSpace(pageViewModel.Title.Text.Text))
                    pageViewModel.Header.Title = pageViewModel.Title;
                _header.DataContext = pageViewModel.Header;
            }

            // Goes through the setter, which passes ConfigureBindingAndEvents to SetProperty to
            // resubscribe to the new footer list.
            ButtonList = pageViewModel.Footer.ButtonList;
        }

        protected override View GetFirstContentViewToInject()
        {
            var frame = new FrameLayout(this);
            // content_frame is added after body, so within the FrameLayout it is drawn above it.
            frame.AddView(new FrameLayout(this) { Id = CyveZo.Gandalf.Droid.Shared.Resource.Id.body });
            frame.AddView(new FrameLayout(this) { Id = Resource.Id.content_frame });
            return frame;
        }

        private void ConfigureBindingAndEvents(ObservableCollection<ToolbarButtonViewModel> buttonList)
        {
            // The old subscription is disposed first so a previous page's button list no longer
            // reaches BindButtonList.
            if (_buttonListListener != null)
            {
                _buttonListListener.Dispose();
                _buttonListListener = null;
            }

            if (buttonList != null)
            {
                // WeakSubscribe holds the handler weakly, so the list does not keep this activity
                // alive.
                _buttonListListener = buttonList.WeakSubscribe(OnButtonsCollectionChanged);
            }

            // Runs once now so the header reflects the new list before it ever changes.
            BindButtonList();
        }

        private void OnButtonsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            BindButtonList();
        }

        private void BindButtonList()
        {
            // The ObrirexCenter footer button is mirrored into the header, at most once.
            var buttonViewModel = _buttonList?.FirstOrDefault(x => x.ButtonType == ToolbarButtonType.ObrirexCenter);
            if (buttonViewModel != null)
            {
                var headerViewModel = _header.DataContext as HeaderViewModel;
                if(!headerViewModel.ButtonList.Any(x => x.ButtonType == ToolbarButtonType.ObrirexCenter))
                    headerViewModel.ButtonList.Add(buttonViewModel);
            }
            else
            {
                // Without an ObrirexCenter button in the footer, the first one in the header
                // control's list is removed; if there is none, Remove gets null and nothing
                // changes.
                _header.ButtonList.Remove(_header.ButtonList.FirstOrDefault(x => x.ButtonType == ToolbarButtonType.ObrirexCenter));
            }
        }

        public ObservableCollection<ToolbarButtonViewModel> ButtonList
        {
            get => _buttonList;
            set => this.SetProperty(ref _buttonList, value, ConfigureBindingAndEvents);
        }

        /// <summary>
        /// False targets the header's right-aligned button for ShowSpinner; true targets the
        /// footer's.
        /// </summary>
        public bool ShowSpinnerOnLastButton { get; set; } = false;

        public new bool ShowSpinner
        {
            // Getter returns false whatever was last set.
            get => false;

            set
            {
                //when we launch the activity we might not have viewmodel yet, thus crash .
                if (ViewModel == null) return;
                if (value)
                {
                    ButtonControl nextButton = null;
                    if (ShowSpinnerOnLastButton)
                    {
                        nextButton = _footer.ButtonViews.FirstOrDefault(x => x.HorizontalAlignment == Alignment.Right);
                    }
                    else
                    {
                        nextButton = _header.ButtonViews.FirstOrDefault(x => x.HorizontalAlignment == Alignment.Right);
                    }

                    // No right-aligned button in the chosen bar means there is nothing to show the
                    // spinner on.
                    if (nextButton == null)
                    {
                        return;
                    }
                    
                    nextButton.ShowSpinner(0.2f);
                }
                else
                {
                    // Hiding picks the button by the same rule as showing, so it reaches the
                    // button that showed the spinner only if ShowSpinnerOnLastButton hasn't
                    // changed in between.
                    ButtonControl nextButton = null;
                    if (ShowSpinnerOnLastButton)
                    {
                        nextButton = _footer.ButtonViews.FirstOrDefault(x => x.HorizontalAlignment == Alignment.Right);
                    }
                    else
                    {
                        nextButton = _header.ButtonViews.FirstOrDefault(x => x.HorizontalAlignment == Alignment.Right);
                    }

                    if (nextButton == null)
                    {
                        return;
                    }

                    nextButton.HideSpinner();
                }
            }
        }
    }
}
