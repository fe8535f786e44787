/*
 * Shows a row of fixed height with a caption at the left and a date at the right edge, both
 * vertically centered, and ROS side padding. All three constructors run the same Initialize, which
 * adds the two labels, sets their relative layout rules and binds them to
 * ReceivedPageElementViewModel once a data context is set. The row's background colour is also
 * bound from the view model.
 */
using Android.Content;
using Android.Util;
using Android.Widget;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.GNBindableLayouts;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.ROS.Common;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;

namespace Gandalf.Droid.Areas.Personal.ROS.CellViews
{
    public class ReceivedPageElementView : GNRelativeLayout
    {
        private LabelControl _receivedLabel;
        private LabelControl _dateLabel;

        public ReceivedPageElementView(Context context) : base(context)
        {
            Initialize();
        }

        public ReceivedPageElementView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public ReceivedPageElementView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        private void Initialize()
        {
            // Created and added before SetupLayouts, which then replaces their layout params.
            _receivedLabel = ViewGroupExtensions.InitAndAdd<LabelControl>(this, LayoutParams.MatchParent, null);
            _dateLabel = ViewGroupExtensions.InitAndAdd<LabelControl>(this, LayoutParams.MatchParent, null);

            SetupLayouts();

            SetupBindings();
        }

        private void SetupLayouts()
        {
            // Fills the parent's width with a fixed height of 44 converted to pixels, so content
            // taller than that is not accommodated.
            this.AddRelativeLayoutParams(LayoutParams.MatchParent, Context.GetPxValue(44));
            var horizontalPadding = this.GetROSLeftRightPadding();
            var verticalPadding = Context.GetPxValue(4);
            this.SetPadding(horizontalPadding, verticalPadding, horizontalPadding, verticalPadding);
            
            // No horizontal rule, so the caption stays at the left padding edge.
            _receivedLabel.AddRelativeLayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent).AppendRule(LayoutRules.CenterVertical);
            // AlignParentRight pins the date to the right padding edge, so the two labels can
            // overlap if both are long.
            _dateLabel.AddRelativeLayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent).AppendRule(LayoutRules.CenterVertical).AppendRule(LayoutRules.AlignParentRight);
        }

        private void SetupBindings()
        {
            this.DelayBind(() =>
            {
                var set = this.CreateBindingSet<ReceivedPageElementView, ReceivedPageElementViewModel>();

                set.Bind(_receivedLabel).To(vm => vm.Caption);
                set.Bind(_dateLabel).To(vm => vm.Text);
                // Bound to the background directly, with no converter.
                set.Bind().For("BackgroundColor").To(vm => vm.BackgroundColor);
                set.Apply();
            });
        }
    }
}
