/*
 * Builds the bottom panel of a finder screen as a vertical stack. The stack holds a colored strip
 * behind a title and information line, a one-dip divider and two FinderProgress signal bars.
 * Children are created and sized in dips at construction, then bound to an RSSIViewModel once a
 * data context arrives. When a signal bar is Gone, OnMeasure gives the other bar the full signals
 * height and OnLayout moves it, so both overrides key off the same Visibility checks.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.ViewModels;
using Gandalf.Droid.Cross.Converters;
using static Android.Views.ViewGroup.LayoutParams;

using MvvmCross.Binding.BindingContext;

using Gandalf.Droid.Shared.GNBindableLayouts;

namespace Gandalf.Droid.Areas.Personal.Finder
{
    public class FinderBottomView : GNLinearLayout
    {
        LabelControl _title;
        LabelControl _information;
        View _informationBackground;
        View _topBorder;
        FinderProgress _leftSignalsView;
        FinderProgress _rightSignalsView;

        /// <summary>
        /// Pixel sizes converted from dips once in Initialize; at density 2 the 94 dip signals
        /// height becomes 188 px, so each bar gets 94 px when both are shown.
        /// </summary>
        int _borderHeight;
        int _marginLeftRight;
        int _signalsHeight;
        int _signalsMargin;

        public FinderBottomView(Context context)
            : base(context)
        {
            Initialize();
        }

        public FinderBottomView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Initialize();
        }

        public FinderBottomView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            Initialize();
        }

        private void Initialize()
        {
            // Vertical orientation stacks the children top to bottom in the order they are added
            // below.
            Orientation = Android.Widget.Orientation.Vertical;

            this.AddLinearLayoutParams(MatchParent, WrapContent);

            // ApplyDimension returns a float that the cast truncates; at density 1.5, 11 dip gives
            // 16.5 and becomes 16.
            this._borderHeight = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 1, Context.Resources.DisplayMetrics);

            this._signalsHeight = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 94, Context.Resources.DisplayMetrics);
            this._signalsMargin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 25, Context.Resources.DisplayMetrics);

            this._marginLeftRight = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 11, Context.Resources.DisplayMetrics);

            // Added first so it draws beneath the labels and divider; OnLayout later stretches it
            // from the top edge to the bottom of the information label.
            _informationBackground = this.InitAndAdd<View>(
                MatchParent,
                null);

            // View to match the Divider on the top
            this._topBorder = this.InitAndAdd<View>(
                MatchParent,
                null);
            this._topBorder.SetBackgroundColor(SharedThemeManager.LightTheme.Divider.ToDroidColor(1));

            this._title = this.InitAndAdd<LabelControl>(
                MatchParent,
                null);
            this._title.SetTextColor(Color.Black);

            this._information = this.InitAndAdd<LabelControl>(
                MatchParent,
                null);
            this._information.SetTextColor(Color.Black);

            this._leftSignalsView = this.InitAndAdd<FinderProgress>(
                MatchParent, 
                null);

            this._rightSignalsView = this.InitAndAdd<FinderProgress>(
                MatchParent,
                null);

            // SetupLayouts reads the pixel sizes and child fields set above, so it must run after
            // all of them.
            this.SetupLayouts();
            this.SetupBindings();
        }

        private void SetupLayouts()
        {   
            this._title
                .AddLinearLayoutParams(WrapContent, WrapContent)
                .AppendMargins(this._marginLeftRight, this._marginLeftRight, this._marginLeftRight, 0);

            this._information
                .AddLinearLayoutParams(WrapContent, WrapContent)
                .AppendMargins(this._marginLeftRight, 0, this._marginLeftRight, 0);

            // Each bar starts at half the signals height so both share the space one bar takes
            // alone; the left bar carries the top gap and the right bar the bottom gap.
            this._leftSignalsView
                .AddLinearLayoutParams(MatchParent, this._signalsHeight / 2)
                .AppendMargins(
                    this._signalsMargin,
                    this._marginLeftRight,
                    this._signalsMargin,
                    0)
                .AppendGravity(GravityFlags.CenterVertical);

            this._rightSignalsView
                .AddLinearLayoutParams(MatchParent, this._signalsHeight / 2)
                .AppendMargins(
                    this._signalsMargin,
                    0,
                    this._signalsMargin,
                    this._marginLeftRight)
                .AppendGravity(GravityFlags.CenterVertical);

            this._topBorder
                .AddLinearLayoutParams(MatchParent, this._borderHeight);

            this._informationBackground
                .AddLinearLayoutParams(MatchParent, WrapContent);


        }

        private void SetupBindings()
        {
            // DelayBind defers the binding set until a data context exists, so the view can be
            // built before its RSSIViewModel is available.
            this.DelayBind(() =>
            {
                MvxFluentBindingDescriptionSet<FinderBottomView, RSSIViewModel> set = this.CreateBindingSet<FinderBottomView, RSSIViewModel>();
                set.Bind(this._title).To(vm => vm.Header);
                set.Bind(this._information).To(vm => vm.SubHeader);

                set.Bind(this._leftSignalsView)
                    .For(v => v.Title)
                    .To(vm => vm.LeftRSSILabel);

                set.Bind(this._leftSignalsView)
                    .For(v => v.ProgressBarColor)
                    .To(vm => vm.LeftProgressBarTintColor);

                // The view model's double level passes through the converter to become the integer
                // value the progress bar takes.
                set.Bind(this._leftSignalsView)
                    .For(v => v.ProgressBarValue)
                    .To(vm => vm.LeftRSSILevelValue)
                    .WithConversion<DoubleProgressToIntValueConverter>(null);

                // OnMeasure and OnLayout only react when a bar's Visibility is Gone.
                set.Bind(this._leftSignalsView)
                    .For("Visible")
                    .To(vm => vm.IsLeftRSSVisible);

                set.Bind(this._rightSignalsView)
                    .For(v => v.Title)
                    .To(vm => vm.RightRSSILabel);

                set.Bind(this._rightSignalsView)
                    .For(v => v.ProgressBarColor)
                    .To(vm => vm.RightProgressBarTintColor);

                set.Bind(this._rightSignalsView)
                    .For(v => v.ProgressBarValue)
                    .To(vm => vm.RightRSSILevelValue)
                    .WithConversion<DoubleProgressToIntValueConverter>(null);

                set.Bind(this._rightSignalsView)
                    .For("Visible")
                    .To(vm => vm.IsRightRSSVisible);

                // Targets this view's own HeaderBackgroundColor, whose setter recolors the
                // information background.
                set.Bind(this)
                    .For(v => v.HeaderBackgroundColor)
                    .To(vm => vm.HeaderBackgroundColor);

                set.Apply();
            });
        }

        /// <summary>
        /// If the left bar is Gone, the right bar gets the full signals height instead of half, and
        /// the other way round; when both are Gone only the first branch runs. This runs before
        /// base.OnMeasure so the new height is the one measured.
        /// </summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            if (_leftSignalsView.Visibility == ViewStates.Gone)
            {
                _rightSignalsView.AddLinearLayoutParams(MatchParent, this._signalsHeight);
            }
            else if (_rightSignalsView.Visibility == ViewStates.Gone)
            {
                _leftSignalsView.AddLinearLayoutParams(MatchParent, this._signalsHeight);
            }

            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            // The base vertical layout places every child first; the calls below then move
            // selected children.
            base.OnLayout(changed, l, t, r, b);
            // Pins the divider to the top edge, whatever slot the vertical stack gave it.
            this._topBorder.Layout(
                0,
                0,
                this.MeasuredWidth,
                this._topBorder.MeasuredHeight);

            // Spans from the top to the information label's bottom, so the color set through
            // HeaderBackgroundColor sits behind both labels and under the divider.
            this._informationBackground.Layout(
               0,
               0,
               this.MeasuredWidth,
               this._information.Bottom);

            // With one bar Gone, the remaining bar keeps its bottom while its top moves to its
            // center minus a quarter of the signals height. At a 94 px signals height and a bar
            // spanning 100 to 194, the center is 147 and the new top is 147 - 23 = 124, leaving a
            // 70 px bar.
            if (_leftSignalsView.Visibility == ViewStates.Gone)
            {
                var rightViewHeight = this._rightSignalsView.Bottom - this._rightSignalsView.Top;
                var rightViewCenter = this._rightSignalsView.Bottom - rightViewHeight / 2;

                this._rightSignalsView.Layout(
                    this._signalsMargin,
                    rightViewCenter - this._signalsHeight / 4,
                    this.MeasuredWidth - this._signalsMargin,
                    this._rightSignalsView.Bottom);


            }
            else if (_rightSignalsView.Visibility == ViewStates.Gone)
            {
                var leftViewHeight = this._leftSignalsView.Bottom - this._leftSignalsView.Top;
                var leftViewCenter = this._leftSignalsView.Bottom - leftViewHeight / 2;

                this._leftSignalsView.Layout(
                   this._signalsMargin,
                   leftViewCenter - this._signalsHeight / 4,
                   this.MeasuredWidth - this._signalsMargin,
                   this._leftSignalsView.Bottom);
            }
        }

        /// <summary>
        /// The getter always returns AliceBlue; only the setter changes anything, by coloring the
        /// information background view.
        /// </summary>
        public Color HeaderBackgroundColor
        {
            get
            {
                return Color.AliceBlue;
            }

            set
            {
                _informationBackground.SetBackgroundColor(value);
            }
        }
    }
}
