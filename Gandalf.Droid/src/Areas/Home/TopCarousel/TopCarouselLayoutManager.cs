/*
 * Lays out the carousel as a guarded linear layout manager and replaces the stock smooth scroll
 * with a TopCarouselSmoothScroller that sets its own speed. Each SmoothScrollToPosition call
 * builds a new scroller for the requested position and starts it. The scroller uses the context
 * captured at construction.
 */
using Android.Content;
using AndroidX.RecyclerView.Widget;
using MvvmCross.DroidX.RecyclerView;

namespace Gandalf.Droid.Areas.Home.TopCarousel
{
    /// <summary>
    /// To control how smoothly the carousel should scroll
    /// </summary>
    public class TopCarouselLayoutManager : MvxGuardedLinearLayoutManager
    {
        private Context _context;
        private TopCarouselSmoothScroller _topCarouselSmoothScroller;

        public TopCarouselLayoutManager(Context context) : base(context)
        {
            Initialize(context);
        }

        public TopCarouselLayoutManager(Context context, int orientation, bool reverseLayout) : base(context)
        {
            this.Orientation = orientation;
            this.ReverseLayout = reverseLayout;
            Initialize(context);
        }

        private void Initialize(Context context)
        {
            _context = context;
        }

        public override void SmoothScrollToPosition(RecyclerView recyclerView, RecyclerView.State state, int position)
        {
            // The previous scroller reference is overwritten; StartSmoothScroll stops any smooth
            // scroll still running before starting this one.
            _topCarouselSmoothScroller = new TopCarouselSmoothScroller(_context, this)
            {
                TargetPosition = position,
            };
            StartSmoothScroll(_topCarouselSmoothScroller);

        }
    }
}
