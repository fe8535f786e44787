/*
 * Draws a horizontal divider under menu rows in a RecyclerView and reserves room for it.
 * GetItemOffsets adds the divider drawable's intrinsic height below every non-header row. OnDraw
 * walks the attached children except the last, asks DoShowDivider whether each one gets a divider,
 * and has DrawDivider paint it just beneath that child's bottom margin. Header rows, and rows
 * directly followed by a header, get no divider.
 */
using Android.Graphics;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.Graphics.Drawables;
using Gandalf.Droid.Shared.ViewControls.MenuList.Views;

namespace Gandalf.Droid.Shared.ViewControls.MenuList
{
    public class MenuItemDecoration : RecyclerView.ItemDecoration
    {
        /// <summary>
        /// One drawable supplies both the reserved height (IntrinsicHeight) and the painted shape,
        /// so the space added and the divider drawn are the same size.
        /// </summary>
        private readonly ListDividerDrawable DividerDrawable;

        public MenuItemDecoration(Android.Content.Context context)
        {
            DividerDrawable = new ListDividerDrawable(context);
        }

        public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
        {
            // Headers fall back to the base offsets, so no extra space is reserved beneath them.
            if (view is MenuHeader)
            {
                base.GetItemOffsets(outRect, view, parent, state);
                return;
            }
            outRect.Bottom = DividerDrawable.IntrinsicHeight;
        }

        public override void OnDraw(Canvas cValue, RecyclerView parent, RecyclerView.State state)
        {
            int dividerLeft = parent.PaddingLeft;
            int dividerRight = parent.Width - parent.PaddingRight;

            // The last attached child is left out of the loop: with 5 children, childCount is 4
            // and i runs from 0 to 3.
            var childCount = parent.ChildCount - 1;
            for (int i = 0; i < childCount; i++)
            {
                var child = parent.GetChildAt(i);
                if (DoShowDivider(childCount, i, parent, child))
                {
                    DrawDivider(cValue, child, dividerRight);
                }
            }
        }

        private bool DoShowDivider(int childCount, int index, RecyclerView parent, View currentView)
        {
            // Looks one child ahead. With childCount 4 and index 2, 4 > 3 holds, so child 3 is
            // checked, and if it is a header the row above it gets no divider. At index 3 the
            // check is skipped.
            if ((childCount > (index + 1)) && (parent.GetChildAt(index + 1) is MenuHeader))//next is header, no show
            {
                return false;
            }

            if (currentView is MenuHeader)//Header no show divider
            {
                return false;
            }
            return true;
        }

        private void DrawDivider(Canvas canvas, View currentView, int dividerRight)
        {
            var layoutParams = currentView.LayoutParameters as RecyclerView.LayoutParams;
            // The divider starts below the child's bottom margin, where the space added by
            // GetItemOffsets lies. It spans from x 0 to the parent's width minus its right
            // padding.
            int top = currentView.Bottom + layoutParams.BottomMargin;
            int bottom = top + DividerDrawable.IntrinsicHeight;
            DividerDrawable.SetBounds(0, top, dividerRight, bottom);
            DividerDrawable.Draw(canvas);
        }
    }
}
