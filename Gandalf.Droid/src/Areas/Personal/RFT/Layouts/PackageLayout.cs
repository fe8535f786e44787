/*
 * Builds one row of the updates-and-requests list: a horizontal layout holding a small badge label
 * followed by a package view. Both are bound to an UpdateAndRequestPageElementViewModel. The
 * badge's text, test id, font style and colour come straight from the view model's Badge. Its
 * visibility and coloured background are driven by the ShowBadge property, which is bound to the
 * view model. OnMeasure squares the badge after normal measurement so that the oval background
 * draws as a circle.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Gandalf.ROS.UpdatesAndRequests;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.Graphics;
using Gandalf.Droid.Shared.GNBindableLayouts;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using Gandalf.Droid.Areas.Personal.RFT.CellViews;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using Gandalf.Droid.Cross.Bindings;
using Gandalf.ViewModels.Base;
using Gandalf.Droid.Extensions.Comparer;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.Classes;
using Gandalf.Droid.Utils;

namespace Gandalf.Droid.Areas.Personal.RFT.Layouts
{
    public class PackageLayout : GNLinearLayout<UpdateAndRequestPageElementViewModel>
    {
        /// <summary>
        /// The package view is bound to the whole element view model, not to one property of it.
        /// </summary>
        private readonly RFTPackageView RFTPackageView;

        private bool _showBadge;
        /// <summary>
        /// One drawable is created per row and reused as the badge background; only its colour and
        /// corner radius change.
        /// </summary>
        private GradientDrawable BadgeBackground;
        private readonly TextView BadgeText;
        /// <summary>
        /// The pixel values of 20 and 8 from GetPxValue. The horizontal value is used both as the
        /// badge width and as the package view's end margin.
        /// </summary>
        private readonly int _leftRightMargin;
        private readonly int _topBottomMargin;

        public PackageLayout(Context context) : base(context)
        {
            Orientation = Orientation.Horizontal;

            // Created through InitAndAdd, so the badge is the first child and sits at the start of
            // the horizontal row, before the package view.
            BadgeText = this.InitAndAdd<TextView>(LayoutParams.MatchParent);
            BadgeText.Gravity = GravityFlags.Center;

            BadgeBackground = new GradientDrawable();
            BadgeBackground.SetShape(ShapeType.Oval);

            RFTPackageView = new RFTPackageView(Context);
            AddView(RFTPackageView);

            _leftRightMargin = Context.GetPxValue(20);
            _topBottomMargin = Context.GetPxValue(8);

            SetupLayouts();
            SetupBindings();
        }

        private void PackageLayout_LongClick(object sender, LongClickEventArgs e)
        {
        }

        private void SetupLayouts()
        {
            // The badge is given a fixed width of _leftRightMargin with wrapped height and is
            // centred in the row. These params replace the ones set at creation.
            var lpBadge = new LayoutParams(_leftRightMargin, LayoutParams.WrapContent)
            {
                Gravity = GravityFlags.Center,
                MarginStart = Context.GetPxValue(4),
                MarginEnd = Context.GetPxValue(4),
            };
            BadgeText.LayoutParameters = lpBadge;

            BadgeText.SetTextColor(Android.Graphics.Color.Black);

            // The package view wraps its content, with vertical margins that set the row height
            // and an end margin of the same size as the badge width.
            var rftparameters = new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent)
            {
                MarginEnd = _leftRightMargin,
                TopMargin = _topBottomMargin,
                BottomMargin = _topBottomMargin
            };
            RFTPackageView.LayoutParameters = rftparameters;
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

            // Re-measures the badge as a square using its larger side. For example, 30 wide by 50
            // high becomes 50 by 50, so the oval background becomes a circle. An already square
            // badge is left as it is.
            if (BadgeText.MeasuredWidth < BadgeText.MeasuredHeight)
            {
                BadgeText.Measure(
                    MeasureSpec.MakeMeasureSpec(BadgeText.MeasuredHeight, MeasureSpecMode.Exactly),
                    MeasureSpec.MakeMeasureSpec(BadgeText.MeasuredHeight, MeasureSpecMode.Exactly));
            }
            else if (BadgeText.MeasuredWidth > BadgeText.MeasuredHeight)
            {
                BadgeText.Measure(
                    MeasureSpec.MakeMeasureSpec(BadgeText.MeasuredWidth, MeasureSpecMode.Exactly),
                    MeasureSpec.MakeMeasureSpec(BadgeText.MeasuredWidth, MeasureSpecMode.Exactly));
            }
        }

        private void SetupBindings()
        {
            // DelayBind holds these bindings back until a data context is available, since the
            // targets read from the view model.
            this.DelayBind(() =>
            {
                var set = this.CreateBindingSet<PackageLayout, UpdateAndRequestPageElementViewModel>();
                set.Bind(RFTPackageView).To(vm => vm);
                // Binds the label text through the nested Badge.Text.Text chain. The next line
                // binds the UI test id from the same inner object.
                set.Bind(BadgeText).To(vm => vm.Badge.Text.Text.Text);
                set.Bind(BadgeText).For(v => v.BindTestIdentifier()).To(vm => vm.Badge.Text.Text.UITestID);
                set.Bind(BadgeText).For("FontStyle").To(vm => vm.Badge.Text.FontStyle);
                set.Bind(BadgeText).For("TextColor").To(vm => vm.Badge.Text.CurrentColor);

                // Binds a property of this layout itself, so the view model's ShowBadge reaches
                // UpdateBagde through the setter below.
                set.Bind().For(v => v.ShowBadge).To(vm => vm.ShowBadge);
                set.Apply();
            });
        }

        private void UpdateBagde(bool doShowBadge)
        {
            if (doShowBadge)
            {
                BadgeText.Visibility = ViewStates.Visible;
                // Reads ViewModel.Badge at the moment the badge is shown, so the colour comes from
                // the currently bound element.
                BadgeBackground.SetColor(ViewModel.Badge.BackgroundColor.ToDroidIntColor());
                BadgeBackground.SetCornerRadius(Context.GetPxValue(2));
                BadgeText.Background = BadgeBackground;
            }
            else
            {
                // Uses Invisible rather than Gone, so the badge still takes up its space and rows
                // with and without a badge stay aligned.
                BadgeText.Visibility = ViewStates.Invisible;
            }
        }

        public bool ShowBadge
        {
            get => _showBadge;
            // Passes UpdateBagde as the callback, so the badge's visibility and background follow
            // every ShowBadge assignment coming from the binding.
            set => this.SetProperty(ref _showBadge, value,
                UpdateBagde);
        }

        private bool _isDisposed;

        protected override void Dispose(bool disposing)
        {
            // Makes Dispose idempotent: a second call returns before base.Dispose runs again.
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;

            base.Dispose(disposing);
        }
    }
}
