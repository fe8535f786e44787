/*
 * Shows the preflight screen for launching or resuming, with an indeterminate progress indicator
 * and an error panel that animates in when the view model reports a general or Bluetooth error.
 * OnCreateView inflates the layout and hides the error panel by shrinking it and making it
 * transparent. It also prepares two constraint layouts for the panel: the inflated one for general
 * errors, and one read from the Bluetooth error layout. OnViewCreated binds both error flags.
 * Setting either flag runs AnimateViews, which applies the matching constraint set and animates
 * the panel in or out while the progress indicator does the opposite.
 */
using System;
using Android.Animation;
using Android.Bluetooth;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Speech;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Gandalf.Classes;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.Base;
using Gandalf.Droid.Shared.GNBindableLayouts;
using Gandalf.Droid.Shared.GNBindableLayouts.BindableViewControls;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.ROS.Classes;
using Gandalf.ROS.RFU;
using Gandalf.Services.Common.History;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Pages;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Gandalf.Droid.Areas.Personal.RFU.Fragments
{
    /// <summary>
    /// The launch and resume view models are both shown by this fragment in the personal host
    /// container.
    /// </summary>
    [MvxFragmentPresentation(typeof(RfuLaunchViewModel), Resource.Id.fragment_personal_host, true, popBackstackJump: MvxPopBackStack.To_Parent)]
    [MvxFragmentPresentation(typeof(RfuResumeViewModel), Resource.Id.fragment_personal_host, true, popBackstackJump: MvxPopBackStack.To_Parent)]
    [Register("gandalf.droid.areas.personal.rfu.fragments.RfuPreflightFragment")]
    public class RfuPreflightFragment : RosFragment<RfuPreflightViewModel>
    {
        private bool _showBleError;
        private bool _showGeneralError;
        private GNIndeterminateProgress _progress;
        private View _turnOnBleButton;
        private ConstraintLayout _errorView;
        private ConstraintSet _generalErrorConstraintSet;
        private ConstraintSet _bleErrorConstraintSet;

        /// <summary>
        /// Scale used for the hidden panel and as the target when the panel animates out.
        /// </summary>
        private const float DefaultEndScale = 0.8f;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = this.BindingInflate(Resource.Layout.fragment_rfu_preflight, container, false);
            view.SetBackgroundColor(SharedThemeManager.LightTheme.Background.ToDroidColor(1f));

            _progress = view.FindViewById<GNIndeterminateProgress>(Resource.Id.Progress);
            _errorView = view.FindViewById<ConstraintLayout>(Resource.Id.ErrorView);
            // This starting state matches the state AnimateErrorOut ends in, so the first error
            // grows in from 0.8 scale and zero alpha.
            _errorView.ScaleX = _errorView.ScaleY = DefaultEndScale;
            _errorView.Alpha = 0f;

            _turnOnBleButton = view.FindViewById<View>(Resource.Id.TurnOnBluetoothButton);
            _turnOnBleButton.Click += (sender, e) =>
            {
                TurnOnBluetooth();
            };

            _generalErrorConstraintSet = new ConstraintSet();
            // The clone is taken before any ApplyTo, so this set holds the inflated layout and can
            // restore it after the Bluetooth layout has been applied.
            _generalErrorConstraintSet.Clone(_errorView);

            _bleErrorConstraintSet = new ConstraintSet();
            _bleErrorConstraintSet.Clone(Context, Resource.Layout.ble_error_check);

            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            var set = this.CreateBindingSet<RfuPreflightFragment, RfuPreflightViewModel>();
            // Binding happens here, after OnCreateView, so every view the animations touch already
            // exists when a flag first changes.
            set.Bind().For(t => t.ShowGeneralError).To(vm => vm.ErrorReadyCheck.ShowGeneralError);
            set.Bind().For(t => t.ShowBleError).To(vm => vm.ErrorReadyCheck.ShowBleError);
            set.Apply();
        }

        private void TurnOnBluetooth()
        {
            BluetoothAdapter.DefaultAdapter.Enable();
        }

        /// <summary>
        /// When both flags are true, the general error layout wins. When neither is true, no set is
        /// applied, so the panel keeps its last layout while it fades out.
        /// </summary>
        private View GetErrorView()
        {
            if (ShowGeneralError)
            {
                _generalErrorConstraintSet.ApplyTo(_errorView);
            }
            else if (ShowBleError)
            {
                _bleErrorConstraintSet.ApplyTo(_errorView);
            }

            return _errorView;
        }

        private void AnimateViews()
        {
            var errorView = GetErrorView();

            if (ShowGeneralError || ShowBleError)
            {
                AnimateErrorIn(errorView);
            }
            else
            {
                AnimateErrorOut(errorView);
            }
        }

        private void AnimateErrorIn(View errorView)
        {
            errorView.ClearAnimation();
            _progress.ClearAnimation();

            // The panel fades in and grows from 0.8 to full size over 250 ms. The overshoot
            // interpolator with tension 2.0 briefly passes full size before settling. A haptic
            // tick on the fragment's root view marks the end and is issued even if that view
            // disables haptic feedback.
            errorView.Animate()
                .Alpha(1.0f)
                .ScaleX(1.0f)
                .ScaleY(1.0f)
                .SetDuration(250)
                .SetInterpolator(new OvershootInterpolator(2.0f))
                .WithEndAction(new Java.Lang.Runnable(() =>
                {
                    View.PerformHapticFeedback(FeedbackConstants.VirtualKey, FeedbackFlags.IgnoreViewSetting);
                }));

            // The progress indicator fades out over 200 ms while the panel appears.
            _progress.Animate()
                .Alpha(0f)
                .SetDuration(200)
                .SetInterpolator(new AccelerateDecelerateInterpolator());
        }

        private void AnimateErrorOut(View errorView)
        {
            // Reverses AnimateErrorIn: the panel shrinks back to 0.8 and fades out over 200 ms,
            // and the progress indicator fades back in.
            if (errorView != null)
            {
                errorView.ClearAnimation();
                errorView
                    .Animate()
                    .Alpha(0)
                    .ScaleX(DefaultEndScale)
                    .ScaleY(DefaultEndScale)
                    .SetDuration(200)
                    .SetInterpolator(new AccelerateDecelerateInterpolator());
            }

            _progress.ClearAnimation();
            _progress.Animate().Alpha(1).SetDuration(200).SetInterpolator(new AccelerateDecelerateInterpolator());
        }

        public bool ShowBleError
        {
            get => _showBleError;
            // Each change to either flag reruns AnimateViews, which reads both flags to pick the
            // layout and the direction.
            set => this.SetProperty(ref _showBleError, value, (obj) => AnimateViews());
        }

        public bool ShowGeneralError
        {
            get => _showGeneralError;
            set => this.SetProperty(ref _showGeneralError, value, (obj) => AnimateViews());
        }
    }
}
