/*
 * Smooth scroller that moves at 60 ms per inch of travel and asks the carousel layout manager for
 * the scroll direction.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using AndroidX.RecyclerView.Widget;

namespace Gandalf.Droid.Areas.Home.TopCarousel
{
    public class TopCarouselSmoothScroller : LinearSmoothScroller
    {
        private const float MillisecondsPerInch = 60F;

        private readonly TopCarouselLayoutManager _topCarouselLayoutManager;

        public TopCarouselSmoothScroller(Context context, TopCarouselLayoutManager topCarouselLayoutManager) : base(context)
        {
            _topCarouselLayoutManager = topCarouselLayoutManager;
        }

        public override PointF ComputeScrollVectorForPosition(int targetPosition)
        {
            return _topCarouselLayoutManager.ComputeScrollVectorForPosition(targetPosition);
        }

        protected override float CalculateSpeedPerPixel(DisplayMetrics displayMetrics)
        {
            // Gives milliseconds per pixel: at 420 dpi, 60 / 420 ≈ 0.143 ms, so a 1000 px scroll
            // takes about 143 ms.
            return MillisecondsPerInch / (int)displayMetrics.DensityDpi;
        }
    }
}
