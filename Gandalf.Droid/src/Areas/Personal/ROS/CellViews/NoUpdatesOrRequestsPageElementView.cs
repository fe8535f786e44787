/*
 * Stacks a header, a message and a button vertically for the case where there are no updates or
 * requests, filling the parent's width with ROS side padding and wrapping its content height.
 * Children are created and added first, then given linear layout params with margins, and bound to
 * NoUpdatesOrRequestsPageElementViewModel once a data context is set.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.GNBindableLayouts;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.Extensions;
using Gandalf.ROS.UpdatesAndRequests;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;

namespace Gandalf.Droid.Areas.Personal.ROS.CellViews
{
    public class NoUpdatesOrRequestsPageElementView : GNLinearLayout
    {
        private LabelControl _header;
        private LabelControl _message;
        private ButtonControl _button;
        public NoUpdatesOrRequestsPageElementView(Context context) : base(context)
        {
            Initialize();
        }

        private void Initialize()
        {
            Orientation = Orientation.Vertical;
            this.AddLinearLayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);

            this.SetROSLeftRightPadding();

            // Insertion order fixes the vertical order: header on top, then message, then button.
            _header = ViewGroupExtensions.InitAndAdd<LabelControl>(this, LayoutParams.MatchParent, null);
            _message = ViewGroupExtensions.InitAndAdd<LabelControl>(this, LayoutParams.MatchParent, null);
            _button = ViewGroupExtensions.InitAndAdd<ButtonControl>(this, LayoutParams.MatchParent, null);

            // Must follow child creation, since it sets layout params on each child.
            SetupLayouts();

            SetupBindings();
        }

        private void SetupLayouts()
        {
            // Header gets 40 on both sides and 20 above and below; the message has no top margin,
            // so it sits closer to the header; the button is inset further with 60 on both sides
            // and 11 below.
            _header.AddLinearLayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent).AppendMargins(Context.GetPxValue(40), Context.GetPxValue(20), Context.GetPxValue(40), Context.GetPxValue(20));
            _message.AddLinearLayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent).AppendMargins(Context.GetPxValue(40), Context.GetPxValue(0), Context.GetPxValue(40), Context.GetPxValue(20));
            _button.AddLinearLayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent).AppendMargins(Context.GetPxValue(60), Context.GetPxValue(0), Context.GetPxValue(60), Context.GetPxValue(11));
        }

        private void SetupBindings()
        {
            // Bindings are applied only when a data context is assigned.
            this.DelayBind(() =>
            {
                var set = this.CreateBindingSet<NoUpdatesOrRequestsPageElementView, NoUpdatesOrRequestsPageElementViewModel>();

                set.Bind(_header).To(vm => vm.Header);
                set.Bind(_message).To(vm => vm.Message);
                // The button is bound to the view model's RequestHelpButton object as a whole.
                set.Bind(_button).To(vm => vm.RequestHelpButton);
                set.Apply();
            });
        }
    }
}
