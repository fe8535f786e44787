/*
 * Helpers for measuring and placing Android views by hand, mostly computing left, top, right and
 * bottom from a view's measured size before calling Layout. The layout helpers read MeasuredWidth
 * and MeasuredHeight, so the view must be measured first, for example with the measure helpers
 * here. SetScrollbarDrawable reaches private framework members through Java reflection.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using AndroidX.ConstraintLayout.Widget;
using Gandalf.Droid.Shared.ViewControls.Base;
using Gandalf.Helpers;
using CyveZo.App.Common.Extensions;
using CyveZo.App.Common.Logging;
using Java.Lang.Reflect;
using Exception = System.Exception;

namespace Gandalf.Droid.Extensions
{
    public static class ViewExtensions
    {
        private static readonly ILogger logger = LogProvider.LogManager.GetLogger(typeof(ViewExtensions));

        public enum LayoutAlignment
        {
            None,
            Above,
            Below
        }
        
        /// <summary>
        /// Requires a non-null background. SrcAtop draws the color only where the drawable is
        /// opaque, so its shape and transparency stay while its colors are replaced.
        /// </summary>
        public static void TintBackgroundDrawable(this View view, Color color)
        {
            view.Background.SetColorFilter(color, PorterDuff.Mode.SrcAtop);
        }

        public static void SetScrollbarDrawable(this View view, Drawable drawable)
        {
            // Walks View.mScrollCache, then its scrollBar field, then calls
            // setVerticalThumbDrawable, all private members reached by reflection. Any exception
            // along the chain is logged and swallowed.
            try
            {
                Field field = Java.Lang.Class.FromType(typeof(View)).GetDeclaredField("mScrollCache");
                field.Accessible = true;
                Java.Lang.Object scrollabilityCache = field.Get(view);

                Field scrollBarField = scrollabilityCache.Class.GetDeclaredField("scrollBar");
                scrollBarField.Accessible = true;
                Java.Lang.Object scrollBar = scrollBarField.Get(scrollabilityCache);

                Method method = scrollBar.Class.GetDeclaredMethod("setVerticalThumbDrawable", Java.Lang.Class.FromType(typeof(Drawable)));
                method.Accessible = true;
                method.Invoke(scrollBar, drawable);
            }
            catch (Exception e)
            {
                logger.Error(e, "Exception thrown in ViewExtensions.SetScrollbarDrawable");
            }
        }
        
        public static void GNLayout(this View view, int l, int t, int r, int b, bool layoutIfVisibilityIsGone = false)
        {
            // By default a Gone view is not laid out and keeps whatever bounds it had;
            // layoutIfVisibilityIsGone forces the Layout call.
            if (!layoutIfVisibilityIsGone && view.Visibility == ViewStates.Gone)
            {
                return;
            }

            view.Layout(l, t, r, b);
        }
        
        public static void LayoutCenter(this View view, View parentView, View alignToView = null, LayoutAlignment alignment = LayoutAlignment.None)
        {
            // Centers within the parent's measured size. For example, parent 1000x600 and view
            // 200x100 give left 400, top 250, right 600 and bottom 350. Integer division rounds
            // odd sizes down.
            int left = Math.Abs((parentView.MeasuredWidth / 2) - (view.MeasuredWidth / 2));
            int top = Math.Abs((parentView.MeasuredHeight / 2) - (view.MeasuredHeight / 2));

            int right = (parentView.MeasuredWidth / 2) + (view.MeasuredWidth / 2);
            int bottom = (parentView.MeasuredHeight / 2) + (view.MeasuredHeight / 2);

            // With an alignment view, only the vertical edges change. Above ends the view at
            // alignToView.Top. Below starts it at alignToView.Bottom and clamps its bottom to the
            // parent's measured height, so the view can come out shorter than measured. None keeps
            // the centered position.
            if (alignToView != null)
            {
                if (alignment == LayoutAlignment.Above)
                {
                    top = Math.Abs(alignToView.Top - view.MeasuredHeight);
                    bottom = alignToView.Top;
                }

                if (alignment == LayoutAlignment.Below)
                {
                    top = alignToView.Bottom;
                    bottom = alignToView.Bottom + view.MeasuredHeight;
                    bottom = bottom > parentView.MeasuredHeight ? parentView.MeasuredHeight : bottom;
                }
            }

            view.Layout(left, top, right, bottom);
        }
        public static void LayoutFromPosition(this View view, int xPosition, int yPosition)
        {
            view.Layout(xPosition, yPosition, xPosition + view.MeasuredWidth, yPosition + view.MeasuredHeight);
        }

        public static void LayoutWithMargins(this View view, int leftRightMargin, int TopBottomMargin, int maxWidth, int maxHeight)
        {
            // Treats maxWidth and maxHeight as the parent's extent, ignoring the measured size.
            // Margins 16 and 8 in a 400x300 area give bounds 16, 8, 384, 292.
            view.Layout(leftRightMargin, TopBottomMargin, maxWidth - leftRightMargin, maxHeight - TopBottomMargin);
        }

        public static void LayoutCenterVertical(this View view, int xPosition, int parentHeight, int yOffset = 0)
        {
            // A positive yOffset moves the centered view down. For example, parent 600 and view
            // 100 with offset 20 give top 270.
            int top = (parentHeight / 2) - (view.MeasuredHeight / 2) + yOffset;
            view.Layout(xPosition, top, xPosition + view.MeasuredWidth, top + view.MeasuredHeight);
        }

        public static void LayoutCenterHorizontal(this View view, int yTop, int parentWidth, int xOffset = 0)
        {
            int left = (parentWidth / 2) - (view.MeasuredWidth / 2) + xOffset;
            view.Layout(left, yTop, left + view.MeasuredWidth, yTop + view.MeasuredHeight);
        }

        /// <summary>
        /// Centers vertically only and stretches the view from 0 across the full parentWidth. Note
        /// that height comes before width in the parameters.
        /// </summary>
        public static void LayoutCenter(this View view, int parentHeight, int parentWidth)
        {
            int top = (parentHeight / 2) - (view.MeasuredHeight / 2);
            view.Layout(0, top, parentWidth, top + view.MeasuredHeight);
        }

        public static void MeasureExactWidth(this View view, int width, int height)
        {
            // Wrapped in ExceptionHelper.CatchAll, unlike MeasureExactWidthAndHeight. The height
            // mode is Unspecified, so the view picks its own height for the fixed width.
            ExceptionHelper.CatchAll(() =>
            {
                // -- Must be measured with an 'exact' width, can be defined as match_parent too! --
                view.Measure(
                    View.MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly), 
                    View.MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Unspecified));
            });
        }

        public static void MeasureExactWidthAndHeight(this View view, int width, int height)
        {
            // -- Must be measured with an 'exact' width, can be defined as match_parent too! --
            view.Measure(
                View.MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly), 
                View.MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Exactly));
        }


        public static void MeasureWithSpec(this View view, MeasureSpecContainer measureSpecContainer, MeasureSpecMode widthMeasureSpecMode, MeasureSpecMode heightMeasureSpecMode)
        {
            view.MeasureWithSpec(measureSpecContainer.Width, widthMeasureSpecMode, measureSpecContainer.Height, heightMeasureSpecMode);
        }

        public static void MeasureWithSpec(this View view, int widthSize, MeasureSpecMode widthMeasureSpecMode, int heightSize, MeasureSpecMode heightMeasureSpecMode)
        {
            view.Measure(
                View.MeasureSpec.MakeMeasureSpec(widthSize, widthMeasureSpecMode), 
                View.MeasureSpec.MakeMeasureSpec(heightSize, heightMeasureSpecMode));
        }
        
        public static void SetTestIdentifier(this View view, string testIdentifier)
        {
        }
        
        public static void AddSubviews(this ConstraintLayout constraintLayout, IEnumerable<View> subViews)
        {
            subViews.ForEach(view => constraintLayout.AddView(view));
        }
    }
}
