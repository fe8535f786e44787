/*
 * A screen layout that stacks a header, a list of program sections and a footer over a full-size
 * background, all bound to a ProgramOverviewViewModel. Measurement gives the header and footer
 * their natural heights first, then hands the list exactly the height left between them. Layout
 * places them in the same top-to-bottom order. Dispose releases the background, header and footer
 * before the base.
 */
#nullable disable
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.Droid.Shared.ViewControls.Base;
using Gandalf.ViewModels;
using MvvmCross.Binding.BindingContext;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Gandalf.Droid.Areas.Home.ProgramOverview
{
    public class ProgramOverviewLayout : ViewGroupBase<ProgramOverviewLayout, ProgramOverviewViewModel>
    {
        GNBackground _background;

        HeaderControl _headerControl;
        ProgramOverviewSectionsList _listView;
        FooterControl _footerControl;

        public ProgramOverviewLayout(Context context) : base(context)
        {
            Initialize();
        }

        public ProgramOverviewLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public ProgramOverviewLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        void Initialize()
        {
            // Added first so it is drawn beneath the other children.
            _background = this.InitAndAdd<GNBackground>();
            _headerControl = this.InitAndAdd<HeaderControl>();
            _listView = this.InitAndAdd<ProgramOverviewSectionsList>();
            _footerControl = this.InitAndAdd<FooterControl>();
        }

        protected override void OnPrepareControl(MvxFluentBindingDescriptionSet<ProgramOverviewLayout,
            ProgramOverviewViewModel> set)
        {
            set.Bind(_headerControl).To(vm => vm.Header);
            set.Bind(_background).To(vm => vm.Background);
            set.Bind(_footerControl).To(vm => vm.Footer);
            set.Bind(_listView).For(v => v.ItemsSource).To(vm => vm.Sections);
        }

        protected override void OnMeasure(MeasureSpecContainer measureSpecContainer)
        {
            // An exact width with unspecified height lets the header and footer take their natural
            // height, which the list measurement below depends on.
            _headerControl.MeasureWithSpec(measureSpecContainer, MeasureSpecMode.Exactly,
                MeasureSpecMode.Unspecified);
            _footerControl.MeasureWithSpec(measureSpecContainer, MeasureSpecMode.Exactly,
                MeasureSpecMode.Unspecified);

            // The background gets the exact height with an unspecified width.
            _background.MeasureWithSpec(measureSpecContainer, MeasureSpecMode.Unspecified,
                MeasureSpecMode.Exactly);

            // Remaining height: a 1000-pixel container with a 120 header and an 80 footer gives
            // the list exactly 800.
            _listView.MeasureWithSpec(measureSpecContainer.Width, MeasureSpecMode.Exactly,
                measureSpecContainer.Height - _headerControl.MeasuredHeight - _footerControl.MeasuredHeight,
                MeasureSpecMode.Exactly);

            SetMeasuredDimension(measureSpecContainer.Width, measureSpecContainer.Height);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            _headerControl.Layout(0, 0, MeasuredWidth, _headerControl.MeasuredHeight);
            _footerControl.Layout(0, MeasuredHeight - _footerControl.MeasuredHeight, MeasuredWidth, MeasuredHeight);
            // Uses the header's bottom and the footer's top set just above, so those two must be
            // laid out first.
            _listView.Layout(0, _headerControl.Bottom, MeasuredWidth, _footerControl.Top);
            _background.Layout(0, 0, MeasuredWidth, MeasuredHeight);
        }

        protected override void Dispose(bool disposing)
        {
            _background.Dispose();
            _headerControl.Dispose();
            _footerControl.Dispose();

            base.Dispose(disposing);
        }
    }
}
