/*
 * Draws a horizontal row of round dots that shows a percentage as filled dots and can fade the
 * last filled dot in and out. Setting ItemCount builds the dots, each with a two-layer background
 * and a fade animation stored at the same list index. Setting CurrentPrecentage maps the
 * percentage to a dot index, recolours every dot and restarts the pulse on that dot. ItemCount
 * must be set before CurrentPrecentage is set or IsPulsing is set to false, because both reach
 * StopPulsing, which walks the lists that Initialize creates.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Animation;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.Core.Content;
using _Microsoft.Android.Resource.Designer;

namespace Gandalf.Droid.Areas.Connectivity
{
    public class MultiCircleView : LinearLayout
    {
        /// <summary>
        /// Kept for Initialize, which runs later from the ItemCount setter; the one-argument
        /// constructor leaves attrs null, so only the default style supplies values.
        /// </summary>
        private readonly Context context;
        private readonly IAttributeSet attrs;
        private const float ZoomFactorOuter = 2;

        private int currentPrecentage;
        /// <summary>
        /// Index of the last filled dot, or -1 when none is filled; it picks both the tint split
        /// and the pulsing dot.
        /// </summary>
        private int currentIndex;
        private bool isPulsing;
        private const decimal DotPaddingRatio = 0.1M;
        private List<ImageView> dots;

        private int thumbWidth;
        private List<AnimatorSet> sequenceAnimators;

        public MultiCircleView(Context context) : base(context)
        {
            this.context = context;
        }

        public MultiCircleView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            this.context = context;
            this.attrs = attrs;
        }

        public MultiCircleView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            this.context = context;
            this.attrs = attrs;
        }

        public int ItemCount
        {
            get { return dots?.Count ?? 0; }
            set { Initialize(value); }
        }

        public int CurrentPrecentage
        {
            get { return currentPrecentage; }
            set
            {
                currentPrecentage = value;
                // Integer division maps 1..100 onto 0..ItemCount-1: with 5 dots, 20 gives 19*5/100
                // = 0, 21 gives 1 and 100 gives 4, while 0 or less leaves no dot filled.
                currentIndex = value > 0 ? (currentPrecentage - 1) * ItemCount / 100 : -1;
                ChangeCircleTints();

                // Every animation is ended first so that only the dot at the new index pulses.
                StopPulsing();
                if (IsPulsing)
                {
                    StartPulsing();
                }
            }
        }

        public bool IsPulsing
        {
            get { return isPulsing; }
            set
            {
                // Setting true starts nothing by itself; the pulse begins at the next
                // CurrentPrecentage assignment.
                isPulsing = value;

                if (!isPulsing)
                {
                    StopPulsing();
                }
            }
        }

        /// <summary>
        /// Read only when tints are applied, so these must be set before CurrentPrecentage.
        /// </summary>
        public Color EmptyColor { get; set; }
        public Color FilledColor { get; set; }

        private void Initialize(int count)
        {
            sequenceAnimators = new List<AnimatorSet>();
            dots = new List<ImageView>();
            // One density-independent pixel in device pixels, used as the ring's stroke width.
            var dp1 = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 1, context.Resources.DisplayMetrics);

            for (var i = 0; i < count; ++i)
            {
                var iv = new ImageView(context);

                var mainDotDrawable = new GradientDrawable();
                mainDotDrawable.SetShape(ShapeType.Oval);

                var outerDotDrawable = new GradientDrawable();
                outerDotDrawable.SetShape(ShapeType.Oval);
                outerDotDrawable.SetStroke(dp1, Color.White);

                // Both layers of the loaded drawable are replaced: item1 becomes the white ring
                // and item2 the fill that ChangeCircleTints colours.
                var layerDrawable = (LayerDrawable)ContextCompat.GetDrawable(Context, Resource.Drawable.cloud_multidot_back);
                layerDrawable.SetDrawableByLayerId(Resource.Id.cloud_multidot_back_item1, outerDotDrawable);
                layerDrawable.SetDrawableByLayerId(Resource.Id.cloud_multidot_back_item2, mainDotDrawable);

                iv.Background = layerDrawable;
                // Called in the same loop step as dots.Add, so sequenceAnimators and dots stay
                // index-aligned.
                AddAnimation(iv);

                AddView(iv);
                dots.Add(iv);
            }

            var attr = context.Theme.ObtainStyledAttributes(
                attrs,
                ResourceConstant.Styleable.HorizontalSlider,
                0, Resource.Style.Cloud_Widget_HorizontalSlider);

            // The styled thumb width is doubled and later becomes the measured width in OnMeasure.
            thumbWidth = (int)(attr.GetDimension(ResourceConstant.Styleable.HorizontalSlider_thumbWidth, -1) * ZoomFactorOuter);
            attr.Recycle();
        }

        private void StartPulsing()
        {
            if (currentIndex != -1)
            {
                sequenceAnimators[currentIndex].Start();
            }
        }

        public void StopPulsing()
        {
            sequenceAnimators.ForEach(x => x.End());
            // End leaves alpha at the fade's end value, so every dot is reset to fully opaque.
            dots.ForEach(x => x.Alpha = 1);
        }

        protected override void OnLayout(bool force, int left, int top, int right, int bottom)
        {
            // With width 500 and 5 dots: slot 100, dot 90, padding 90*0.1*5/4 = 11, so dot i spans
            // i*101 to i*101+89 across and dotWidth to twice dotWidth down.
            var dotWidth = ItemCount > 0 ? (int)(((right - left) / ItemCount) * (1 - DotPaddingRatio)) : 0;
            var dotPadding = ItemCount > 1 ? (int)((dotWidth * DotPaddingRatio * ItemCount) / (ItemCount - 1)) : 0; //Add padding between dots

            for (var i = 0; i < ItemCount; ++i)
            {
                dots.ToList()[i].Layout(
                    i * (dotWidth + dotPadding),
                    dotWidth,
                    (i + 1) * (dotWidth + dotPadding) - 1 - dotPadding,
                    dotWidth * 2);
            }
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            // Height is thumbWidth*3/ItemCount, for example 100*3/5 = 60; with no dots it is 0,
            // which avoids dividing by zero.
            var imageHeight = dots.Any() ? thumbWidth * 3 / ItemCount : 0;
            SetMeasuredDimension(thumbWidth, imageHeight);
        }

        private void AddAnimation(ImageView iv)
        {
            var fadeOut = ObjectAnimator.OfPropertyValuesHolder(iv, PropertyValuesHolder.OfFloat("alpha", 1f, 0.2f));
            fadeOut.SetDuration(1000);
            fadeOut.SetInterpolator(new AccelerateInterpolator());
            fadeOut.RepeatCount = ObjectAnimator.Infinite;

            var fadeIn = ObjectAnimator.OfPropertyValuesHolder(iv, PropertyValuesHolder.OfFloat("alpha", 0.2f, 1f));
            fadeIn.SetDuration(1000);
            fadeIn.SetInterpolator(new DecelerateInterpolator());
            fadeIn.RepeatCount = ObjectAnimator.Infinite;

            var anim = new AnimatorSet();
            // Alpha falls from 1 to 0.2 over one second, then rises back over another second.
            anim.PlaySequentially(fadeOut, fadeIn);

            sequenceAnimators.Add(anim);
        }

        private void ChangeCircleTints()
        {
            for (int i = 0; i < ItemCount; i++)
            {
                var shape = (dots[i].Background as LayerDrawable)?.FindDrawableByLayerId(Resource.Id.cloud_multidot_back_item2)
                            as GradientDrawable;
                // Dots up to and including currentIndex get FilledColor; when currentIndex is -1,
                // every dot gets EmptyColor.
                shape?.SetColor(i > currentIndex ? EmptyColor : FilledColor);
            }
        }
    }
}
