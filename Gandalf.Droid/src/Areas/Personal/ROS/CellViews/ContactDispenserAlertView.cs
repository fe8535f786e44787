/*
 * Builds a card whose top row has a narrow animated alert strip just left of the centre line and
 * an icon just right of it, with a title and then a message below. OnMeasure sizes every child and
 * adds their heights to the spacings. OnLayout then places the children using those measured
 * sizes, so it relies on a measure pass having run first. The title, message and icon are bound to
 * the view model.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Areas.Connectivity;
using Gandalf.Droid.Shared.ViewControls.Connectivity;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.Droid.Shared.ViewControls.Base;
using Gandalf.ROS.RSR;
using MvvmCross.Binding.BindingContext;

namespace Gandalf.Droid.Areas.Personal.ROS.CellViews
{
    public class ContactDispenserAlertView : ViewGroupBase<ContactDispenserAlertView, ContactDispenserAlertViewModel>
    {
        /// <summary>
        /// All spacing values are converted to pixels once in the constructor and stay fixed
        /// afterwards.
        /// </summary>
        private readonly int LeftRightMargin;
        private readonly int TopBottomMargin;
        private readonly int IconToTitleSpace;
        private readonly int TitleToMessageSpace;
        private readonly int DividerSpace;
        private readonly int AlertViewWidth;

        private readonly LabelControl Title;
        private readonly LabelControl Message;
        private readonly ImageControl Icon;
        private readonly AlertAnimButton AlertView;

        public ContactDispenserAlertView(Context context) : base(context)
        {
            LeftRightMargin = Context.GetPxValue(15);
            TopBottomMargin = Context.GetPxValue(10f);
            IconToTitleSpace = Context.GetPxValue(8f);
            TitleToMessageSpace = Context.GetPxValue(4f);
            DividerSpace = Context.GetPxValue(4f);
            AlertViewWidth = Context.GetPxValue(5f);

            Title = new LabelControl(Context);
            Message = new LabelControl(Context);
            Icon = new ImageControl(Context);
            AlertView = new AlertAnimButton(Context);

            Initialize();
        }

        private void Initialize()
        {
            AddView(Title);
            AddView(Message);
            AddView(Icon);
            AddView(AlertView);
            // The strip is set up with Stopable(false) right after it is added.
            AlertView.Stopable(false);
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var heightSize = MeasureSpec.GetSize(heightMeasureSpec);
            var widthSize = MeasureSpec.GetSize(widthMeasureSpec);

            // The icon must be measured first, because its measured height decides the alert
            // strip's exact height on the next line.
            Icon.Measure(MeasureSpec.MakeMeasureSpec(widthSize, MeasureSpecMode.AtMost), MeasureSpec.MakeMeasureSpec(heightSize, MeasureSpecMode.Unspecified));
            AlertView.Measure(MeasureSpec.MakeMeasureSpec(AlertViewWidth, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(Icon.MeasuredHeight, MeasureSpecMode.Exactly));
            // The title and message take the full width minus the left and right margins, with
            // unlimited height, so long text wraps and grows taller.
            Title.Measure(MeasureSpec.MakeMeasureSpec(widthSize - LeftRightMargin * 2, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(heightSize, MeasureSpecMode.Unspecified));
            Message.Measure(MeasureSpec.MakeMeasureSpec(widthSize - LeftRightMargin * 2, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(heightSize, MeasureSpecMode.Unspecified));

            // At density 2 with an icon of 48 px, a title of 20 px and a message of 40 px, the
            // height is 48 + 20 + 40 + 2*20 + 16 + 8 = 172 px.
            var stateHeight = Icon.MeasuredHeight + Title.MeasuredHeight + Message.MeasuredHeight + TopBottomMargin * 2 + IconToTitleSpace + TitleToMessageSpace;
            SetMeasuredDimension(widthSize, stateHeight);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            // The icon's left edge and the strip's right edge each sit DividerSpace away from the
            // centre. For a 400 px width at density 2, the strip spans 182 to 192 px and the icon
            // starts at 208 px.
            Icon.LayoutFromPosition(MeasuredWidth / 2 + DividerSpace, TopBottomMargin);
            // The strip copies the icon's top and bottom, so the two line up vertically.
            AlertView.Layout(MeasuredWidth / 2 - (AlertView.MeasuredWidth + DividerSpace), Icon.Top, MeasuredWidth / 2 - DividerSpace, Icon.Bottom);
            // LayoutFromPosition receives only the top-left corner, so each label is stacked below
            // the previous view's bottom edge plus a spacing.
            Title.LayoutFromPosition(LeftRightMargin, Icon.Bottom + IconToTitleSpace);
            Message.LayoutFromPosition(LeftRightMargin, Title.Bottom + TitleToMessageSpace);
        }

        protected override void OnPrepareControl(MvxFluentBindingDescriptionSet<ContactDispenserAlertView, ContactDispenserAlertViewModel> set)
        {
            set.Bind(Title).To(vm => vm.Title);
            set.Bind(Message).To(vm => vm.Message);
            set.Bind(Icon).To(vm => vm.Icon);
        }
    }
}
