/*
 * Lays out a horizontal row made of an icon followed by a message text for an exception shown in
 * ROS details, with ROS side padding and a small vertical padding. Both children are created and
 * added in the constructor, given their layout params, then bound to ROSDetailsExceptionViewModel
 * when a data context is set. The icon supplies its image and test id, and the label its text,
 * test id and font style.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Cross.Bindings;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.GNBindableLayouts;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.ROS;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;

namespace Gandalf.Droid.Areas.Personal.ROS.CellViews
{
    public class ROSDetailsExceptionView : GNLinearLayout
    {
        private readonly ImageControl Image;
        private readonly TextView Label;

        public ROSDetailsExceptionView(Context context) : base(context)
        {
            Orientation = Orientation.Horizontal;

            this.AddLinearLayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);

            var horizontalPadding = this.GetROSLeftRightPadding();
            var verticalPadding = Context.GetPxValue(4);
            this.SetPadding(horizontalPadding, verticalPadding, horizontalPadding, verticalPadding);

            // Added icon first, so it sits left of the label in the horizontal row.
            Image = ViewGroupExtensions.InitAndAdd<ImageControl>(this, LayoutParams.MatchParent, null);
            Label = ViewGroupExtensions.InitAndAdd<TextView>(this, LayoutParams.MatchParent, null);
            // Runs after both children exist, replacing the params passed to InitAndAdd.
            SetupLayouts();
            SetupBindings();
        }

        private void SetupLayouts()
        {
            // Icon keeps its natural size, is centered vertically, and keeps a 4px-converted gap
            // before the label.
            Image.AddLinearLayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent)
                .AppendGravity(GravityFlags.CenterVertical)
                .AppendMargins(0, 0, Context.GetPxValue(4), 0);

            // With MatchParent width after the icon, the label takes the remaining row width.
            Label.AddLinearLayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent)
                .AppendGravity(GravityFlags.CenterVertical);
        }

        private void SetupBindings()
        {
            this.DelayBind(() =>
            {
                var set = this.CreateBindingSet<ROSDetailsExceptionView, ROSDetailsExceptionViewModel>();

                // The image is chosen by name from Icon.IconName.
                set.Bind(Image).For("ImageSrc").To(vm => vm.Icon.IconName);
                set.Bind(Image).For(v => v.BindTestIdentifier()).To(vm => vm.Icon.UITestID);

                // The text comes from the nested Message.Text.Text path; a null Message leaves the
                // binding without a value.
                set.Bind(Label).To(vm => vm.Message.Text.Text);
                set.Bind(Label).For(v => v.BindTestIdentifier()).To(vm => vm.Message.Text.UITestID);
                set.Bind(Label).For("FontStyle").To(vm => vm.Message.FontStyle);
                set.Apply();
            });
        }
    }
}
