/*
 * Base activity for wizard-style screens. It builds a page control with a header, a footer and a
 * content frame, and listens to the shared DroidPresenter for fragment events. Whenever a fragment
 * is shown or popped, or back is pressed, the presenter's current view model is passed to
 * UpdateFooterButtonsWithViewModel so subclasses can refresh the footer. Before a fragment is
 * shown, slide transitions are set on it unless it does its own sliding or AnimateTransition is
 * false. Presenter handlers are attached in OnCreate and removed in OnDestroy.
 */
using Android.OS;
using Android.Transitions;
using Android.Views;
using AndroidX.Fragment.App;
using Gandalf.Common.Helpers;
using Gandalf.Droid.Cross;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.Base;
using Gandalf.Droid.Shared.ViewControls;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.ViewModels;
using System.Linq;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace Gandalf.Droid.Shared.Activities
{
    public abstract class NavigationActivity<TViewModel> : GNBaseActivity<TViewModel> where TViewModel : MvxViewModel
    {
        #region Fields

        /// <summary>
        /// Built in OnCreate only while still null; _header and _footer are taken from it at that
        /// point.
        /// </summary>
        protected WizardPageControl _pageView;
        protected HeaderWizardStatusControl _header;
        protected FooterControl _footer;

        /// <summary>
        /// The presenter must be a DroidPresenter. Otherwise the as-cast leaves this null and the
        /// subscriptions in OnCreate cannot be made.
        /// </summary>
        private DroidPresenter _viewPresenter;

        #endregion Fields

        #region Properties

        /// <summary>
        /// When false, OnFragmentChanging leaves the fragment's transitions untouched.
        /// </summary>
        protected bool AnimateTransition { get; set; } = true;

        #endregion Properties

        #region Methods

        #region Abstract Methods & Overridable

        protected abstract void UpdateFooterButtonsWithViewModel(IMvxViewModel viewModel);
        protected abstract View GetFirstContentViewToInject();

        #endregion Abstract Methods & Overridable

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            _viewPresenter = Mvx.IoCProvider.GetSingleton<IMvxAndroidViewPresenter>() as DroidPresenter;
            _viewPresenter.OnFragmentChangedEvent += OnFragmentChangedEvent;
            _viewPresenter.OnFragmentChangingEvent += OnFragmentChanging;
            _viewPresenter.OnFragmentPoppedEvent += OnFragmentPopped;

            //This will determine the background color in case the activity page is not a gradient (such as the HomePage)
            Window.DecorView.SetBackgroundColor(ColorExtension.ToDroidColor(SharedThemeManager.LightTheme.Background));
            if (_pageView == null)
            {
                _pageView = new WizardPageControl(this);
                _header = _pageView.Header;
                _footer = _pageView.Footer;
                _pageView.Frame.AddView(GetFirstContentViewToInject()); //Dont wait till the view model is set
            }
            SetContentView(_pageView);
        }

        protected override void OnDestroy()
        {
            // Detaching matters because the presenter is a singleton; its events would otherwise
            // keep referencing this activity.
            _viewPresenter.OnFragmentChangedEvent -= OnFragmentChangedEvent;
            _viewPresenter.OnFragmentChangingEvent -= OnFragmentChanging;
            _viewPresenter.OnFragmentPoppedEvent -= OnFragmentPopped;

            base.OnDestroy();
        }

        protected virtual void OnFragmentPopped(object sender, MvxFragment mvxFragment)
        {
            // Uses the presenter's current view model rather than the popped fragment's, since
            // after a pop that is the page now shown.
            if (_viewPresenter?.CurrentShownViewModel == null)
                return;

            UpdateFooterButtonsWithViewModel(_viewPresenter.CurrentShownViewModel);
        }

        protected virtual void OnFragmentChangedEvent(object sender, IMvxViewModel viewModel)
        {
            if (viewModel == null)
                return;

            UpdateFooterButtonsWithViewModel(viewModel);
        }

        protected virtual void OnFragmentChanging(object sender, MvxFragment fragment)
        {
            if (fragment == null)
                return;

            if (fragment is BaseSlideInOutFragment) // If the current fragment is sliding animation then it doesn't want to have exit and enter animation
                return;

            if (AnimateTransition)
            {
                // Sets three slides: the leaving page exits to the left, the new page enters from
                // the right, and when popped it returns toward the right.
                fragment.ExitTransition = new Slide(GravityFlags.Left);
                fragment.EnterTransition = new Slide(GravityFlags.Right);
                fragment.ReturnTransition = new Slide(GravityFlags.Right);
            }
        }

        public override void OnBackPressed()
        {
            //crazy code start
            if (MvxSingleton<IMvxMainThreadDispatcher>.Instance is IGNViewDispatcher currentDispatcher)
            {
                // The last MvxFragment in the fragment manager is treated as the top page. Its
                // view model type, or null when there is no fragment, is passed to the dispatcher
                // along with the activity's view model, before the default back handling runs.
                var topFragment = SupportFragmentManager.Fragments.OfType<MvxFragment>().LastOrDefault();
                currentDispatcher.OnDroidBackPressed(ViewModel, topFragment?.ViewModel.GetType());
            }
            //crazy code end

            base.OnBackPressed();
            // After the default back handling, the footer is refreshed for whatever the presenter
            // now shows, if anything.
            if (_viewPresenter.CurrentShownViewModel == null)
                return;

            UpdateFooterButtonsWithViewModel(_viewPresenter.CurrentShownViewModel);
        }

        #endregion Methods

    }
}
