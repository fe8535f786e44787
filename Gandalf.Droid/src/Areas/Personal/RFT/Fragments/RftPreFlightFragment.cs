/*
 * Runs the pre-flight screen of the RFT install, which shows an indeterminate progress indicator
 * until the view model reports a general error or a Bluetooth error. The two flags reach this
 * fragment through bindings to ErrorReadyCheck. Each property setter calls AnimateViews, which
 * chooses the error view's constraint layout and then fades and scales the error view in or out.
 * The progress indicator is faded in the opposite direction. A button on the Bluetooth error
 * variant asks the default adapter to switch Bluetooth on.
 */
using Android.Animation;
using Android.Bluetooth;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using AndroidX.ConstraintLayout.Widget;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.Base;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.ROS.InstallRfx;
using Gandalf.ViewModels.Droid;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Gandalf.Droid.Areas.Personal.RFT.Fragments
{
    [MvxFragmentPresentation(typeof(DroidActivityViewModel), Resource.Id.content_frame, true)]
    [Register("RftPreFlightFragment")]
    public class RftPreFlightFragment : RosFragment<RftPreFlightViewModel>
    {
        /// <summary>
        /// Backing fields for the two bound error flags. When both are true, the general error
        /// decides the layout.
        /// </summary>
        private bool _showBleError, _showGeneralError;
        private GNIndeterminateProgress _progress;
        private View _turnOnBleButton;
        private ConstraintLayout _errorView;

        /// <summary>
        /// Two constraint layouts for the one error view. The general one is cloned from the
        /// inflated view and the Bluetooth one from a separate layout resource.
        /// </summary>
        private ConstraintSet _generalErrorConstraintSet, _bleErrorConstraintSet;

        /// <summary>
        /// The scale the error view rests at while hidden. It grows from 0.8 to 1 when shown and
        /// shrinks back when hidden.
        /// </summary>
        private const float DefaultEndScale = 0.8f;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = this.BindingInflate(Resource.Layout.Fragment_RftPreFlight, container, false);
            view.SetBackgroundColor(SharedThemeManager.LightTheme.Background.ToDroidColor());
            _progress = view.FindViewById<GNIndeterminateProgress>(Resource.Id.progress);
            _errorView = view.FindViewById<ConstraintLayout>(Resource.Id.error_view);
            // The error view starts hidden, fully transparent at the resting scale, so the first
            // AnimateErrorIn has somewhere to grow from.
            _errorView.ScaleX = _errorView.ScaleY = DefaultEndScale;
            _errorView.Alpha = 0f;

            _turnOnBleButton = view.FindViewById<View>(Resource.Id.turn_on_ble_button);
            _turnOnBleButton.Click += (sender, e) => TurnOnBluetooth();

            _generalErrorConstraintSet = new ConstraintSet();
            // This clone has to capture the inflated constraints before any other set is applied,
            // or the general layout could not be restored after the Bluetooth one.
            _generalErrorConstraintSet.Clone(_errorView);

            _bleErrorConstraintSet = new ConstraintSet();
            _bleErrorConstraintSet.Clone(Context, Resource.Layout.Fragment_RftPreFlight_BleError);

            return view;
        }

        public override void OnViewCreated(View view, Android.OS.Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // The bindings target this fragment's own properties, so changes to the view model
            // flags arrive through the property setters below.
            var set = this.CreateBindingSet<RftPreFlightFragment, RftPreFlightViewModel>();
            set.Bind().For(t => t.ShowGeneralError).To(vm => vm.ErrorReadyCheck.ShowGeneralError);
            set.Bind().For(t => t.ShowBleError).To(vm => vm.ErrorReadyCheck.ShowBleError);
            set.Apply();
        }

        private void TurnOnBluetooth()
        {
            BluetoothAdapter.DefaultAdapter.Enable();
        }

        private View GetErrorView()
        {
            // General error takes precedence. If neither flag is set, no set is applied and the
            // view keeps its last layout while it fades out.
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

            // One flag is enough to show the error. Only when both are false does the progress
            // indicator return.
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
            // Clears any running view animation on both views before new property animations
            // start.
            errorView.ClearAnimation();
            _progress.ClearAnimation();

            // Fades in to full opacity and grows from 0.8 to 1 over 250 ms. The overshoot
            // interpolator with tension 2 briefly scales past 1 before settling.
            errorView.Animate().Alpha(1f).ScaleX(1f).ScaleY(1f).SetDuration(250)
                     .SetInterpolator(new OvershootInterpolator(2f)).WithEndAction(new Java.Lang.Runnable(() =>
                     {
                         // Gives a haptic tick once the error has fully appeared, even if the user
                         // turned off haptic feedback for views.
                         View.PerformHapticFeedback(FeedbackConstants.VirtualKey, FeedbackFlags.IgnoreViewSetting);
                     }));
            // Hides the progress indicator a little faster (200 ms) than the error grows in.
            _progress.Animate().Alpha(0f).SetDuration(200).SetInterpolator(new AccelerateDecelerateInterpolator());
        }

        private void AnimateErrorOut(View errorView)
        {
            // Null check before animating the error view. The progress indicator is faded back in
            // either way.
            if (errorView != null)
            {
                errorView.ClearAnimation();
                errorView.Animate().Alpha(0f).ScaleX(DefaultEndScale).ScaleY(DefaultEndScale).SetDuration(200).SetInterpolator(new AccelerateDecelerateInterpolator());
            }

            _progress.ClearAnimation();
            _progress.Animate().Alpha(1f).SetDuration(200).SetInterpolator(new AccelerateDecelerateInterpolator());
        }

        public bool ShowBleError
        {
            get => _showBleError;
            // SetProperty stores the value and is given AnimateViews as the callback, so a flag
            // change from the binding triggers the animation.
            set => this.SetProperty(ref _showBleError, value, (obj) => AnimateViews());
        }

        public bool ShowGeneralError
        {
            get => _showGeneralError;
            set => this.SetProperty(ref _showGeneralError, value, (obj) => AnimateViews());
        }
    }
}
