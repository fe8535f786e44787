/*
 * Shrinks and fades pager pages as they move away from the centre, using a minimum scale, a
 * minimum alpha and a scale speed read once from dimension resources.
 */
using System;
using Android.Util;
using Android.Views;
using AndroidX.ViewPager.Widget;

namespace Gandalf.Droid.Shared.ViewPagerTransformers
{
    public class FadeScaleTransformer : Java.Lang.Object, ViewPager.IPageTransformer
    {
        private readonly float MinScale;
        private readonly float MinAlpha;
        private readonly float ScaleSpeed;

        public FadeScaleTransformer(Android.Content.Context context)
        {
            // One TypedValue is reused, and each GetValue overwrites it, so every field is read
            // right after its own lookup.
            TypedValue outValue = new TypedValue();
            context.Resources.GetValue(Resource.Dimension.GNMiniCardFadeScale_MinScale, outValue, resolveRefs: true);
            MinScale = outValue.Float;

            context.Resources.GetValue(Resource.Dimension.GNMiniCardFadeScale_MinAlpha, outValue, resolveRefs: true);
            MinAlpha = outValue.Float;
            context.Resources.GetValue(Resource.Dimension.GNMiniCardFadeScale_ScaleSpeed, outValue, resolveRefs: true);
            ScaleSpeed = outValue.Float;
        }

        public virtual void TransformPage(View page, float position)
        {
            // Example with MinScale 0.8, MinAlpha 0.5 and ScaleSpeed 0.2. At position 0.5, scale =
            // max(0.5, 1 − 0.1) = 0.9 and alpha = 0.5 + (0.9 − 0.8) / 0.2 × 0.5 = 0.75. At
            // position 0, both scale and alpha are 1. Pages beyond one page away take the minimum
            // values.
            float scale = Math.Max(MinAlpha, 1 - (Math.Abs(position) * ScaleSpeed));
            if (position >= -1 && position <= 1)
            {
                page.Alpha = MinAlpha + (scale - MinScale) / (1 - MinScale) * (1 - MinAlpha);
                page.ScaleY = scale;
                page.ScaleX = scale;
                return;
            }

            page.Alpha = MinAlpha;
            page.ScaleY = MinScale;
            page.ScaleX = MinScale;
        }
    }
}
