/*
 * Draws three circles in a row and colors them to show head-turning progress from the screen
 * center outward. The constructor creates the circle views, chains them horizontally with a
 * ConstraintSet, then paints them at progress 0. SetProgress later repaints each circle with a new
 * stroked circle background, blended from the fill color toward the progress color. Side decides
 * both which way circle sizes grow and the order in which they fill, so the circle nearest the
 * center fills first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Graphics;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Helpers.Graphics;


namespace Gandalf.Droid.Areas.FitPic.CameraView
{
    internal class HeadTurningProgressCircles : ConstraintLayout
    {
        public enum Side
        {
            Left,
            Right
        }

        private const int Count = 3;
        private const float MinSize = 0.33f;
        
        private readonly Side _side;
        private readonly List<View> _circles = new List<View>();
        private readonly int _fillColor;
        private readonly int _progressColor;
        private readonly int _strokeColor;
        /// <summary>
        /// Stroke width of 1.5 dp, in pixels.
        /// </summary>
        private readonly int _strokeSize;

        public HeadTurningProgressCircles(Context context, Side side, PelnoDor fillColor, PelnoDor progressColor, PelnoDor strokeColor) : base(context)
        {
            _side = side;

            _fillColor = fillColor.ToDroidIntColor();
            _progressColor = progressColor.ToDroidIntColor();
            _strokeColor = strokeColor.ToDroidIntColor();
            _strokeSize = (int) TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, 1.5f, Resources!.DisplayMetrics);
            
            // The circles must exist before they can be constrained and painted.
            CreateCircles(context);
            SetupConstraints();
            // Gives every circle its initial fill-colored background.
            SetProgress(0f);
        }

        private void CreateCircles(Context context)
        {
            for (var i = 0; i < Count; i++)
            {
                var view = new View(context)
                {
                    Id = GenerateViewId(),
                    LayoutParameters = new ViewGroup.LayoutParams(0, 0),
                };
                
                _circles.Add(view);
                AddView(view);
            }
        }

        private void SetupConstraints()
        {
            var constraintSet = new ConstraintSet();
            constraintSet.Clone(this);

            ConstrainDots(constraintSet);
            
            constraintSet.ApplyTo(this);
        }

        private void ConstrainDots(ConstraintSet set)
        {
            // With Count 3 and MinSize 0.33, step is about 0.2233. Left heights are 1 (clamped to
            // 0.99999), then 0.7767, then 0.5533 of the parent, shrinking toward the center. Right
            // heights are 0.5533, then 0.7767, then 1 clamped, growing away from it.
            var step = (1f - MinSize) / Count;
            var percentage = _side == Side.Left ? 1 : MinSize + step;
            for (var i = 0; i < Count; i++)
            {
                var view = _circles[i];
                var isFirst = view == _circles.First();
                var isLast = view == _circles.Last();
                
                // Id 0 is ConstraintSet.ParentId, so the first circle's start and the last
                // circle's end attach to the parent. Neighbors link to each other, forming one
                // chain.
                var previousId = isFirst ? 0 : _circles[i-1].Id;
                var previousSide = isFirst ? ConstraintSet.Start : ConstraintSet.End;
                
                var nextId = isLast ? 0 : _circles[i+1].Id;
                var nextSide = isLast ? ConstraintSet.End : ConstraintSet.Start;
                
                set.Connect(view.Id, ConstraintSet.Bottom, ConstraintSet.ParentId, ConstraintSet.Bottom);
                set.Connect(view.Id, ConstraintSet.Top, ConstraintSet.ParentId, ConstraintSet.Top);
                
                set.Connect(view.Id, ConstraintSet.Start, previousId, previousSide);
                set.Connect(view.Id, ConstraintSet.End, nextId, nextSide);

                percentage = Math.Clamp(percentage, 0f, 0.99999f);
                
                set.SetDimensionRatio(view.Id, "1");
                set.ConstrainPercentHeight(view.Id, percentage);
                
                percentage = _side == Side.Left ? percentage - step : percentage + step;
            }
        }
        
        /// <summary>
        /// Spreads progress from 0 to 1 over the circles from the center outward, one third per
        /// circle. For 0.5 the first circle gets 0.5/0.333, clamped to 1, which is full progress
        /// color. The next gets 0.1667/0.333 = 0.5, a half blend, and the last gets 0. Negative
        /// input leaves every circle at the fill color.
        /// </summary>
        public void SetProgress(float progress)
        {
            var step = 1f / _circles.Count;
            // Left circles are stored outer to inner, so they are walked in reverse to start at
            // the center.
            var iterable = _side == Side.Left ? FastReverse(_circles) : _circles;
            foreach (var view in iterable)
            {
                var relativeProgress = Math.Clamp(progress / step, 0f, 1f);
                var color = ColorUtils.BlendARGB(
                    _fillColor,
                    _progressColor,
                    relativeProgress
                );
                
                view.Background = AndroidDrawables.Circle(color, _strokeSize, _strokeColor);
                progress = Math.Clamp(progress - step, 0f, 1f);
            }
        }
        
        /// <summary>
        /// Yields by index from the end without building a new list.
        /// </summary>
        private static IEnumerable<T> FastReverse<T>(IList<T> items)
        {
            for (var i = items.Count - 1; i >= 0; i--)
                yield return items[i];
        }
    }
}
