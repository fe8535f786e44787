using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.Content;
using AndroidX.Fragment.App;
using Gandalf.Droid.Areas.Permissions;
using Gandalf.Droid.Cross.Presenter;
using Gandalf.Droid.Shared;
using Gandalf.Droid.Utility;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using CyveZo.App.Common.Logging;
using H.Mobile;

using Gandalf.ViewModels.Welcome;

#nullable enable

namespace Gandalf.Droid.Cross
{
    /// <summary>
    /// Presenter that first offers each show and close request to the subpresenter handlers, then
    /// falls back to the standard MvvmCross behaviour.
    /// </summary>
    public sealed class DroidPresenter : MvxAndroidViewPresenter, IGNPresenter
    {
        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<DroidPresenter>();
        private readonly MvxSubpresenter _subpresenter;

        public event EventHandler<IMvxViewModel>? OnFragmentChangedEvent;
        public event EventHandler<MvxFragment?>? OnFragmentChangingEvent;
        public event EventHandler<MvxFragment?>? OnFragmentPoppedEvent;

        public DroidPresenter(IEnumerable<Assembly>? androidViewAssemblies) : base(androidViewAssemblies)
        {
            _subpresenter = new MvxSubpresenter(this)
                .AddHandler(new FindMyHearingAidsWithPermissionsSubpresenterHandler());
        }

        /// <summary>
        /// Bypasses the subpresenter so that handlers can present a screen without being routed
        /// back to themselves.
        /// </summary>
        public Task<bool> InvokeShow(MvxViewModelRequest request)
        {
            return base.Show(request);
        }

        public void CloseCurrentActivity()
        {
            CurrentActivity?.Finish();
        }

        public event EventHandler<ViewShowingEventArgs>? OnViewShowing;

        /// <summary>
        /// Returns the view model of the topmost visible fragment, else that of the activity, or
        /// null when neither can be found.
        /// </summary>
        public IMvxViewModel? CurrentShownViewModel
        {
            get
            {
                if (CurrentActivity is GNBaseActivity baseActivity)
                {
                    if (baseActivity.SupportFragmentManager.Fragments?.Any() == true)
                    {
                        // We take 'LastOrDefault' because usually the last Fragment added isn't in a valid state yet
                        // Something is wrong here, but we yield the current opened fragment's viewmodel
                        try
                        {
                            // The last fragment that is still a menu visible,
                            // e.g. the last fragment that is visible right now that is not stacked behind another fragment
                            Fragment? fragment = baseActivity.SupportFragmentManager.Fragments.LastOrDefault(
                                x => x?.IsMenuVisible == true);

                            // Fragments that are not MvvmCross fragments fall through to the
                            // activity's view model.
                            if (fragment is MvxFragment mvxFragment)
                            {
                                return mvxFragment.ViewModel;
                            }

                            if (fragment is MvxDialogFragment mvxDialogFragment)
                            {
                                return mvxDialogFragment.ViewModel;
                            }
                        }
                        catch (Exception fragmentEx)
                        {
                            Logger.Warn("Exception thrown in DroidPresenter.CurrentShownViewModel! Ex: " + fragmentEx.Message);
                        }
                    }

                    if (baseActivity.ViewModel == null)
                    {
                        Logger.Warn("Couldn't get current ViewModel type, because top most activity ViewModel is null!");

                        // IMPORTANT: the activity VM may not be set (yet) in some user flows,
                        // while the corresponding Fragment VM is already set and shown, which is catched in the Code above, but just in case ...
                        return null;
                    }

                    return baseActivity.ViewModel;
                }

                if (CurrentActivity is IMvxView mvxView)
                {
                    if (mvxView.ViewModel is MvxNullViewModel)
                    {
                        return null;
                    }

                    return mvxView.ViewModel;
                }

                return null;
            }
        }

        /// <summary>
        /// Showing the finder without location permission is redirected to a permission flow by the
        /// handler.
        /// </summary>
        public override async Task<bool> Show(MvxViewModelRequest request)
        {
            if (await _subpresenter.CanHandleShowRequest(request))
            {
                return await _subpresenter.HandleShow(request);
            }

            return await base.Show(request);
        }

        public override async Task<bool> Close(IMvxViewModel viewModel)
        {
            if (await _subpresenter.CanHandleCloseRequest(viewModel))
            {
                return await _subpresenter.HandleClose(viewModel);
            }

            return await base.Close(viewModel);
        }

        protected override void OnFragmentChanged(FragmentTransaction fragmentTransaction, Fragment fragment, MvxFragmentPresentationAttribute attribute, MvxViewModelRequest request)
        {
            base.OnFragmentChanged(fragmentTransaction, fragment, attribute, request);

            var mvxFragment = fragment as MvxFragment;
            OnFragmentChangedEvent?.Invoke(this, mvxFragment?.ViewModel);
        }

        protected override void OnFragmentChanging(FragmentTransaction fragmentTransaction, Fragment fragment, MvxFragmentPresentationAttribute attribute, MvxViewModelRequest request)
        {
            base.OnFragmentChanging(fragmentTransaction, fragment, attribute, request);

            AdjustFragmentTransitionAnimation(fragmentTransaction, fragment);
            var mvxFragment = fragment as MvxFragment;
            OnFragmentChangingEvent?.Invoke(this, mvxFragment);
        }

        private void AdjustFragmentTransitionAnimation(FragmentTransaction transaction, Fragment nextFragment)
        {
            // Slides in from the left only when the background-location step follows the
            // when-in-use step, so the two screens read as one flow.
            if (nextFragment is DroidFinderBackgroundLocationPermissionRequestFlowFragment)
            {
                // CurrentActivity is assumed non-null here.
                if (CurrentActivity.SupportFragmentManager.Fragments.Any(x => x is DroidFinderLocationWhenInUsePermissionRequestFlowFragment))
                {
                    transaction.SetCustomAnimations(Resource.Animation.lyt_slide_left_in, 0);
                }
            }
        }

        protected override void OnFragmentPopped(FragmentTransaction ft, Fragment fragment, MvxFragmentPresentationAttribute attribute)
        {
            base.OnFragmentPopped(ft, fragment, attribute);

            var mvxFragment = fragment as MvxFragment;
            OnFragmentPoppedEvent?.Invoke(this, mvxFragment);
        }

        public async Task ShowWelcomePageAsync()
        {
            // the activity logic is loaded - need to go to the 'welcome' page now
            await Mvx.IoCProvider.Resolve<IMvxNavigationService>().Navigate<CyvezoWelcomeViewModel>();
        }

        protected override Task<bool> CloseFragment(IMvxViewModel viewModel, MvxFragmentPresentationAttribute attribute)
        {
            try
            {
                // Android default functionality:
                // e.g. on Notify.me page: we navigate from Notify.Me page to EULA page, the EULA gets accepted,
                // and finally a BackButton is pressed to close EULA page: the app closes, because Android finds out, this is the only fragment of our activity,
                // e.g. it's no way to identify which is the previous (back) fragment
                if (MvxJavaObjectExtensions.IsActivityAlive(CurrentActivity) is true)
                {
                    // With an empty back stack, closing the last fragment finishes the activity
                    // instead of leaving it empty.
                    if (CurrentActivity?.SupportFragmentManager.BackStackEntryCount == 0)
                    {
                        Logger.Debug("Is about to call Finish() on current activity because this is the last fragment");
                        CurrentActivity?.Finish();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Debug("Fragment closed without closing activity and caught exception: ", ex);
            }

            // Runs even after Finish so that the base presenter still cleans up the fragment.
            return base.CloseFragment(viewModel, attribute);
        }
    }
}
