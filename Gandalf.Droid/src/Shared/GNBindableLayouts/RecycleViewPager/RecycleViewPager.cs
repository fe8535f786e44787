/*
 * Turns a bound RecyclerView into a pager that comes to rest with one item centred. A touch-down
 * records the centred item, and AdjustPositionX turns a fling into at most one page forward or
 * back from that item. A slow drag is resolved in OnScrollStateChanged once the list goes idle,
 * stepping one page when the dragged view moved more than mTriggerOffset of its size. Both paths
 * end in SafeSmoothScrollToPosition, which clamps the target into the item range. OnScrolled
 * scales items down toward 90% as they move away from the left padding edge.
 */
using System;
using System.Windows.Input;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using MvvmCross.Binding.Attributes;
using MvvmCross.Binding.Extensions;
using MvvmCross.DroidX.RecyclerView;
using Math = System.Math;

namespace Gandalf.Droid.Shared.GNBindableLayouts.RecycleViewPager
{
    [Register("gandalf.droid.shared.gnbindablelayouts.RecycleViewPager")]
    public class RecycleViewPager : MvxRecyclerView
    {
        private float mFlingFactor = 0.15f;          // How sensitive the RecyclerViewPager is to flings between pages [0]to [1])
        private float mTouchSpan;                    // How far your finger moved within one gesture.
        private float mTriggerOffset = 0.1f;         // [0,1] How far your finger must be to trigger the next page. If this distance is trigger in one gesture, and you release your finger, the next page will be displayed.
        private int mPositionOnTouchDown = -1;       // Item in the center of the screen on when the gesture started
        /// <summary>
        /// Layout position of the centred view when a drag began; it is recorded only while
        /// mHasCalledOnPageChanged is true.
        /// </summary>
        private int mPositionBeforeScroll = -1;
        private int mSmoothScrollTargetPosition = -1;
        /// <summary>
        /// Set when a drag starts and cleared when the list starts settling, so the idle state
        /// snaps only after a drag that ended without a fling or smooth scroll.
        /// </summary>
        private bool mNeedAdjust;
        /// <summary>
        /// The view that was centred when the current drag began; its edge is compared with its
        /// starting edge to measure how far the drag moved it.
        /// </summary>
        private View mCurView = null;
        /// <summary>
        /// Left and top edges of mCurView at drag start, the baseline for mTouchSpan and for the
        /// idle-state delta.
        /// </summary>
        private int mFisrtLeftWhenDragging;
        private int mFirstTopWhenDragging;
        /// <summary>
        /// Bounds that the idle-state checks compare against; they are reset to the extreme int
        /// values after every idle state.
        /// </summary>
        private int mMaxLeftWhenDragging = int.MinValue;
        private int mMinLeftWhenDragging = int.MaxValue;
        private int mMaxTopWhenDragging = int.MinValue;
        private int mMinTopWhenDragging = int.MaxValue;
        private bool mHasCalledOnPageChanged = true;
        /// <summary>
        /// True for right-to-left layouts; it swaps the direction of one-page steps in both
        /// snapping paths.
        /// </summary>
        private bool reverseLayout;
        /// <summary>
        /// Holds only the last value assigned through SelectedIndex; flings and drags do not update
        /// it.
        /// </summary>
        private int _selectedIndex = 0;

        public RecycleViewPager(Context context) : base(context, null)
        {
            Initialize();
        }

        public RecycleViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public RecycleViewPager(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        private void Initialize()
        {
            if (Resources.Configuration.LayoutDirection == LayoutDirection.Rtl)
            {
                reverseLayout = true;
            }
        }

        /// <summary>
        /// Assigning an index smooth-scrolls to it, clamped into the item range.
        /// </summary>
        public int SelectedIndex
        {
            get => _selectedIndex;
            set
            {
                _selectedIndex = value;
                ScrollToCard(_selectedIndex);
            }
        }

        private void ScrollToCard(int index)
        {
            SafeSmoothScrollToPosition(index, ItemsSource.Count());
        }

        public override bool Fling(int velocityX, int velocityY)
        {
            var res = base.Fling(velocityX, velocityY);
            // AdjustPositionX runs only when base.Fling accepted the fling, so slow releases are
            // left to the idle handling in OnScrollStateChanged.
            if (res)
            {
                AdjustPositionX(velocityX);
            }
            return res;
        }

        public override bool DispatchTouchEvent(MotionEvent e)
        {
            if (e.Action == MotionEventActions.Down && null != GetLayoutManager())
            {
                // Captured before the base class handles the event, so it reflects the page as it
                // was before this gesture scrolled anything.
                mPositionOnTouchDown = GetCenterXChildPosition(this);
            }
            return base.DispatchTouchEvent(e);
        }

        private void AdjustPositionX(int velocityX)
        {
            var maxFlingVelocity = 900;
            var currentItemPosition = SelectedIndex;
            var needAdjust = true;

            // The item now covering the centre; when no child covers it, this is the child count.
            var _targetPosition = GetCenterXChildPosition(this);

            // See how many positions it travels.
            var viewPagerSize = Width - PaddingLeft - PaddingRight;
            var deltaPositions = GetFlingCount(velocityX, viewPagerSize);

            var flingPosition = _targetPosition + deltaPositions;

            // Limits a fling to one page either way; for example, a count of 3 becomes 1.
            deltaPositions = Math.Max(-1, Math.Min(1, deltaPositions));

            // A zero count keeps the currently centred item; otherwise the step is taken from the
            // item centred at touch-down, not from where the scroll has reached.
            flingPosition = (0 == deltaPositions) ? _targetPosition : (mPositionOnTouchDown + deltaPositions);
            // Clamps into 0 to count-1; for example, touch-down 4 plus 1 with 5 items stays at 4.
            flingPosition = Math.Max(flingPosition, 0);
            flingPosition = Math.Min(flingPosition, ItemsSource.Count() - 1);

            if (flingPosition == _targetPosition)
            {
                // Simply bounce back to position.
                if ((needAdjust && mPositionOnTouchDown == _targetPosition) || !needAdjust)
                {
                    // Because needAdjust is always true, this runs only when the centred item has
                    // not changed since touch-down, so a drag span beyond the trigger can still
                    // move one page.
                    var centerXChild = GetCenterXChild(this);
                    if (null != centerXChild)
                    {
                        // mTouchSpan is the drag distance stored when scrolling last turned to
                        // settling, and a positive span goes back a page in left-to-right layouts.
                        // For example, a child width of 800 gives a threshold of 80, so a span of
                        // 120 steps from 3 to 2.
                        if (mTouchSpan > centerXChild.Width * mTriggerOffset)
                        {
                            // Position 0 cannot move back any further.
                            if (flingPosition != 0)
                            {
                                if (!reverseLayout)
                                {
                                    flingPosition--;
                                }
                                else
                                {
                                    flingPosition++;
                                }
                            }
                        }
                        else if (mTouchSpan < centerXChild.Width * -mTriggerOffset)
                        {
                            // The last item cannot move forward any further.
                            if (flingPosition != ItemsSource.Count() - 1)
                            {
                                if (!reverseLayout)
                                {
                                    flingPosition++;
                                }
                                else
                                {
                                    flingPosition--;
                                }
                            }
                        }
                    }
                }
            }

            // Scrolls, then reports the chosen item even when it equals the current page.
            SafeSmoothScrollToPosition(flingPosition, ItemsSource.Count());
            PageSelected(flingPosition);
        }

        public override void OnScrollStateChanged(int state)
        {
            base.OnScrollStateChanged(state);
            //Return if items do not exist
            if (ItemsSource.Count() < 1) return;

            //SCROLL_STATE_DRAGGING
            if (1 == state)
            {
                // A new drag re-arms snapping, snapshots the centred view and its edges, and
                // restarts mTouchSpan from zero.
                mNeedAdjust = true;
                mCurView = GetCenterXChild(this);
                if (null != mCurView)
                {
                    // The position before scrolling is taken only while the flag is true, and the
                    // flag is cleared right after.
                    if (mHasCalledOnPageChanged)
                    {
                        this.mPositionBeforeScroll = this.GetChildLayoutPosition(mCurView);
                        mHasCalledOnPageChanged = false;
                    }

                    mFisrtLeftWhenDragging = mCurView.Left;
                    mFirstTopWhenDragging = mCurView.Top;
                }
                else
                {
                    // With no centred view there is no baseline, so the starting position is set
                    // to -1.
                    mPositionBeforeScroll = -1;
                }
                mTouchSpan = 0;
            }
            // SCROLL_STATE_SETTLING
            else if (2 == state)
            {
                // The page is flinged away by your finger. Do not adjust.
                mNeedAdjust = false;
                // Records how far the dragged view travelled along the scroll axis, for
                // AdjustPositionX to read; the view reference is then dropped because the drag is
                // over.
                if (null != mCurView)
                {
                    if (this.GetLayoutManager().CanScrollHorizontally())
                    {
                        mTouchSpan = mCurView.Left - mFisrtLeftWhenDragging;
                    }
                    else
                    {
                        mTouchSpan = mCurView.Top - mFirstTopWhenDragging;
                    }
                }
                else
                {
                    mTouchSpan = 0;
                }
                mCurView = null;
            }
            // SCROLL_STATE_IDLE
            else if (0 == state)
            {
                // Only a drag that ended without settling reaches here; the smooth scroll started
                // below enters settling, which clears mNeedAdjust, so its own idle state does not
                // snap again.
                if (mNeedAdjust)
                {
                    var _targetPosition = GetCenterXChildPosition(this);
                    if (null != mCurView)
                    {
                        // The dragged view's adapter position replaces the centred one, so the
                        // step is measured from the page the drag started on.
                        _targetPosition = this.GetChildAdapterPosition(mCurView);
                        // See if mTouchSpan is large enough & the view that should be scrolled onto screen is unreachable.
                        if (this.GetLayoutManager().CanScrollHorizontally())
                        {
                            var delta = mCurView.Left - mFisrtLeftWhenDragging;
                            // For example, a width of 1000 gives a threshold of 100: a view that
                            // moved 150 px right goes back one page in left-to-right layouts,
                            // while a move of 60 px stays put.
                            if (delta > mCurView.Width * mTriggerOffset && mCurView.Left >= mMaxLeftWhenDragging)
                            {
                                if (!reverseLayout)
                                {
                                    _targetPosition--;
                                }
                                else
                                {
                                    _targetPosition++;
                                }
                            }
                            else if (delta < mCurView.Width * -mTriggerOffset && mCurView.Left <= mMinLeftWhenDragging)
                            {
                                if (!reverseLayout)
                                {
                                    _targetPosition++;
                                }
                                else
                                {
                                    _targetPosition--;
                                }
                            }
                        }
                        else
                        {
                            // The same test along the vertical axis, for layout managers that do
                            // not scroll horizontally.
                            var delta = mCurView.Top - mFirstTopWhenDragging;
                            if (delta > mCurView.Height * mTriggerOffset && mCurView.Top >= mMaxTopWhenDragging)
                            {
                                if (!reverseLayout)
                                {
                                    _targetPosition--;
                                }
                                else
                                {
                                    _targetPosition++;
                                }
                            }
                            else if (delta < mCurView.Height * -mTriggerOffset && mCurView.Top <= mMinTopWhenDragging)
                            {
                                if (!reverseLayout)
                                {
                                    _targetPosition++;
                                }
                                else
                                {
                                    _targetPosition--;
                                }
                            }
                        }
                    }
                    // The target may be one past either end; SafeSmoothScrollToPosition clamps it.
                    SafeSmoothScrollToPosition(_targetPosition, ItemsSource.Count());
                    mCurView = null;
                }
                else
                {
                    var position = mSmoothScrollTargetPosition;
                    var positionBeforeScroll = mPositionBeforeScroll;
                }

                // The bounds are reset after every idle state, whether or not it snapped.
                mMaxLeftWhenDragging = int.MinValue;
                mMinLeftWhenDragging = int.MaxValue;
                mMaxTopWhenDragging = int.MinValue;
                mMinTopWhenDragging = int.MaxValue;
            }
        }

        /// <summary>
        /// For example, position 7 with 5 items scrolls to 4 and position -2 scrolls to 0; with 0
        /// items, any non-negative position gives -1 and nothing scrolls.
        /// </summary>
        private void SafeSmoothScrollToPosition(int position, int count)
        {
            var targetPosition = SafeTargetPosition(position, count);
            if (targetPosition < 0) return;
            this.SmoothScrollToPosition(targetPosition);
        }

        private int SafeTargetPosition(int position, int count)
        {
            if (position < 0)
            {
                return 0;
            }

            if (position >= count)
            {
                return count - 1;
            }
            return position;
        }

        /// <summary>
        /// Returns the adapter position of the first child, in child order, whose horizontal span
        /// covers the view's centre; if none does, the child count is returned.
        /// </summary>
        private int GetCenterXChildPosition(MvxRecyclerView view)
        {
            var childCount = view.ChildCount;
            if (childCount > 0)
            {
                for (var i = 0; i < childCount; i++)
                {
                    var child = view.GetChildAt(i);
                    var isChildInCenterXBoolean = IsChildInCenterX(view, child);
                    if (isChildInCenterXBoolean)
                    {
                        return view.GetChildAdapterPosition(child);
                    }
                }
            }

            return childCount;
        }

        /// <summary>
        /// Uses screen coordinates and is false when the list has no children. For example, a list
        /// at x 0 that is 1080 wide has centre 540, and a child at 300 that is 600 wide spans 300
        /// to 900 and matches. Both edges count, so where two children meet at the centre the
        /// earlier one in child order wins.
        /// </summary>
        public static bool IsChildInCenterX(MvxRecyclerView recyclerView, View view)
        {
            var childCount = recyclerView.ChildCount;
            var recyclerLocation = new int[2];
            var childLocation = new int[2];
            recyclerView.GetLocationOnScreen(recyclerLocation);
            var recyclerCenterX = recyclerLocation[0] + recyclerView.Width / 2;

            if (childCount > 0)
            {
                view.GetLocationOnScreen(childLocation);
                if (childLocation[0] <= recyclerCenterX && childLocation[0] + view.Width >= recyclerCenterX)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The same scan as GetCenterXChildPosition, but it returns the view itself, or null when
        /// nothing covers the centre.
        /// </summary>
        public static View GetCenterXChild(MvxRecyclerView recyclerView)
        {
            var childCount = recyclerView.ChildCount;
            if (childCount > 0)
            {
                for (var i = 0; i < childCount; i++)
                {
                    var child = recyclerView.GetChildAt(i);
                    var isChildInCenterXBoolean = IsChildInCenterX(recyclerView, child);
                    if (isChildInCenterXBoolean)
                    {
                        return child;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Calculate how many pages a fling travels
        /// </summary>
        private int GetFlingCount(int velocity, int cellSize)
        {
            if (velocity == 0)
            {
                return 0;
            }

            // Speed is scaled by mFlingFactor per page width, reduced by mTriggerOffset, rounded
            // up and given back its sign. For example, 3000 px/s over 1000 px gives 0.45 - 0.1 =
            // 0.35, which rounds up to 1; 500 px/s gives -0.025, which rounds to 0. Flings under
            // about 667 px/s per 1000 px of page therefore count as none.
            var direction = velocity > 0 ? 1 : -1;
            return (int)(direction * (Math.Ceiling((velocity * direction * mFlingFactor / cellSize) - mTriggerOffset)));
        }

        private void PageSelected(int position)
        {
            // Does nothing when no command is bound, the position is outside the items, or the
            // command refuses the item; otherwise the item at that position is passed to the
            // command.
            if (UserSelectedCard == null) return;
            if (position < 0)
                return;
            if (ItemsSource.Count() - 1 < position)
                return;

            var data = ItemsSource.ElementAt(position);
            if (!UserSelectedCard.CanExecute(data)) return;
            UserSelectedCard.Execute(data);
        }

        public override void OnScrolled(int dx, int dy)
        {
            if (ChildCount == 0)
            {
                return;
            }

            var childWidth = GetChildAt(0).Width;
            var left = PaddingLeft;

            for (var i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                var scaleValue = 0f;

                // Children whose left edge has reached the left padding shrink as they slide out,
                // by a tenth of the fraction of their width past that edge, down to 0.9. For
                // example, padding 100, width 880 and left -340 give 440 / 880 = 0.5 and a scale
                // of 0.95.
                if (child.Left <= left)
                {
                    // left transform -------------------
                    if (child.Left >= left - child.Width)
                    {
                        scaleValue = (left - child.Left) * 1f / child.Width;
                    }
                    else
                    {
                        scaleValue = 1f;
                    }

                    child.ScaleY = 1 - (scaleValue * 0.1f);
                    child.ScaleX = 1 - (scaleValue * 0.1f);
                }
                else
                {
                    // right transform ---------------
                    if (child.Left <= Width - left)
                    {
                        scaleValue = (Width - left - child.Left) * 1f / child.Width;
                    }

                    child.ScaleY = 0.9f + (scaleValue * 0.1f);
                    child.ScaleX = 0.9f + (scaleValue * 0.1f);
                }
            }
        }

        /// <summary>
        /// Executed with the item a fling lands on; the drag-snap path never calls it.
        /// </summary>
        public ICommand UserSelectedCard { get; set; }
    }
}
