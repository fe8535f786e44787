/*
 * Lays out a fixed-height header at the top, a footer at the bottom and a content FrameLayout
 * filling the space between them. Initialize creates the three children and gives the frame a
 * resource id, so content can be placed into it by that id. OnMeasure sizes the header and footer
 * first, because the frame gets the height they leave, and OnLayout then places the frame between
 * the header's bottom and the footer's top.
 */
namespace Gandalf.Droid.Shared.ViewControls
{
    using Android.Content;
    using Android.Runtime;
    using Android.Views;
    using Android.Widget;
    using Gandalf.Droid.Extensions;
    using MvvmCross.Binding.BindingContext;
    using MvvmCross.Platforms.Android.Binding.BindingContext;
    using MvvmCross.Platforms.Android.Binding.Views;
    using MvvmCross.Platforms.Android.Views;

    [Register("gandalf/droid/shared/viewcontrols/PageControl")]
    public class PageControl : ViewGroup, IMvxBindingContextOwner
    {
        #region Attributes

        /// <summary>
        /// Header height in pixels, obtained from GetPxValue(55f) on the view's context.
        /// </summary>
        private readonly int HeaderHeight;

        #endregion

        #region Constructor

        public PageControl(Context context)
            : base(context)
        {
            this.HeaderHeight = base.Context.GetPxValue(55f);

            this.Initialize();
        }

        #endregion

        #region Methods

        private void Initialize()
        {
            this.Header = new HeaderControl(this.Context);
            this.AddView(this.Header);

            this.Footer = new FooterControl(this.Context);
            this.AddView(this.Footer);

            this.Frame = new FrameLayout(this.Context);
            this.Frame.Id = Resource.Id.fittingRatingContentFrame;
            this.AddView(this.Frame);

            this.BindingContext = new MvxAndroidBindingContext(this.Context, new MvxSimpleLayoutInflaterHolder(new MvxLayoutInflater(this.Context)));
        }

        #endregion

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int measuredHeight = MeasureSpec.GetSize(heightMeasureSpec);
            int measuredWidth = MeasureSpec.GetSize(widthMeasureSpec);

            this.Header.MeasureExactWidthAndHeight(measuredWidth, this.HeaderHeight);
            this.Footer.MeasureExactWidth(measuredWidth, measuredHeight);
            // Example: a 1000 px tall page with a 165 px header and a footer that measures 200 px
            // leaves 635 px for the frame. The footer must be measured before this line so that
            // its MeasuredHeight is current.
            this.Frame.MeasureExactWidthAndHeight(measuredWidth, measuredHeight - this.HeaderHeight - this.Footer.MeasuredHeight);

            this.SetMeasuredDimension(measuredWidth, measuredHeight);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            this.Header.Layout(0, 0, this.MeasuredWidth, this.Header.MeasuredHeight);
            // The footer is pinned to the bottom by its measured height, and the frame's edges are
            // read from the header and footer after they are laid out, so this order must stay.
            this.Footer.Layout(0, this.MeasuredHeight - this.Footer.MeasuredHeight, this.MeasuredWidth, this.MeasuredHeight);
            this.Frame.Layout(0, this.Header.Bottom, this.MeasuredWidth, this.Footer.Top);
        }

        public HeaderControl Header
        {
            get;
            private set;
        }

        public FrameLayout Frame
        {
            get;
            private set;
        }

        public FooterControl Footer
        {
            get;
            private set;
        }

        public IMvxBindingContext BindingContext { get; set; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.BindingContext.ClearAllBindings();
            }

            base.Dispose(disposing);
        }
    }
}
