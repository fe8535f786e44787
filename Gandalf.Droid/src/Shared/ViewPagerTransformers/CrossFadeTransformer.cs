/*
 * Cross-fades pager pages instead of sliding them: the page at the centre animates to full opacity
 * over 200 ms, and every other page animates to transparent.
 */
using System;
using Android.Views;
using AndroidX.ViewPager.Widget;

namespace Gandalf.Droid.Shared.ViewPagerTransformers
{
    public class CrossFadeTransformer : Java.Lang.Object, ViewPager.IPageTransformer
    {
        public float MinScale { get; set; }

        public float MinAlpha { get; set; }

        public float ScaleSpeed { get; set; }

        public void TransformPage(View page, float position)
        {
            // Only a position within float.Epsilon of zero counts as centred, so a page at 0.3
            // mid-swipe already fades out.
            if (Math.Abs(position) < float.Epsilon)
            {
                page.Animate().Alpha(1f).SetDuration(200).Start();
                return;
            }

            page.Animate().Alpha(0f).SetDuration(200).Start();
        }
    }
}
