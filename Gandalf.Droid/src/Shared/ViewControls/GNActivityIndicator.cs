/*
 * Shows an indeterminate spinner with a text label to its right, centred in a horizontal row 50 dp
 * tall. The label text and the spinner tint are bound to an ActivityIndicatorViewModel. Show and
 * Hide toggle both the spinner and the whole control.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Cross.Bindings;
using Gandalf.Droid.Cross.Converters;
using Gandalf.Droid.Shared.ViewControls.Base;
using Gandalf.ViewModels.Common;

using Res = Android.Resource;

namespace Gandalf.Droid.Shared.ViewControls
{
    [Register("gandalf/droid/shared/viewcontrols/GNActivityIndicator")]
    public class GNActivityIndicator : LinearLayoutBase<GNActivityIndicator, ActivityIndicatorViewModel>
    {
        protected ProgressBar _activityIndicator;
        protected LabelControl _activityText;

        public GNActivityIndicator(Context context) : base(context)
        {
            Initialize(context);
        }

        public GNActivityIndicator(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        /// <summary>
        /// Sets the control and the spinner to Invisible, so the row keeps its layout space instead
        /// of collapsing as Gone would.
        /// </summary>
        public void Hide()
        {
            _activityIndicator.Visibility = Visibility = ViewStates.Invisible;
        }

        /// <summary>
        /// Makes the control and the spinner visible again, using the same chained assignment as
        /// Hide.
        /// </summary>
        public void Show()
        {
            _activityIndicator.Visibility = Visibility = ViewStates.Visible;
        }

        void Initialize(Context context)
        {
            Orientation = Android.Widget.Orientation.Horizontal;
            SetGravity(GravityFlags.Center);

            // 50 dp is converted to pixels with the display metrics, so the height is the same
            // physical size on every screen density.
            var activityHeight = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 50, Resources.DisplayMetrics);
            LayoutParameters = new ViewGroup.LayoutParams(0, activityHeight);

            _activityText = new LabelControl(Context);
            // The spinner is a 25 dp square.
            var indicatorSize = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 25, Resources.DisplayMetrics);

            _activityIndicator = new ProgressBar(context)
            {
                Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(indicatorSize, indicatorSize),
                Indeterminate = true,
            };

            // A 10 dp left margin separates the text from the spinner.
            var textMargin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 10, Resources.DisplayMetrics);

            var layoutParams = new LinearLayout.LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent)
            {
                LeftMargin = textMargin
            };

            _activityText = new LabelControl(context)
            {
                Id = View.GenerateViewId(),
                LayoutParameters = layoutParams
            };

            // Adding order sets the visual order in the horizontal row: spinner first, text after
            // it.
            this.AddView(_activityIndicator);
            this.AddView(_activityText);
        }

        protected override void OnPrepareControl(MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<GNActivityIndicator, ActivityIndicatorViewModel> set)
        {
            set.Bind(_activityText).To(vm => vm.ActivityText);
            // The converter turns the view model's colour value into an Android colour before it
            // is applied as the spinner's indeterminate tint.
            set.Bind(_activityIndicator)
                .For(v => v.BindIndeterminateTint())
                .To(vm => vm.ActivityIndicatorColor)
                .WithConversion<DroidColorFromColorValueConverter>();
        }
    }
}
