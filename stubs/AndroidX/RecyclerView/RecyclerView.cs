// Stand-in for AndroidX: androidx.recyclerview.widget.RecyclerView (adapter items created and bound into view holders, shown as children).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.RecyclerView.Widget
{
    [Register("androidx/recyclerview/widget/RecyclerView")]
    public partial class RecyclerView : ViewGroup
    {
        public const int NoPosition = -1;
        public const long NoId = -1;
        public const int InvalidType = -1;
        public const int Horizontal = 0;
        public const int Vertical = 1;
        public const int ScrollStateIdle = 0;
        public const int ScrollStateDragging = 1;
        public const int ScrollStateSettling = 2;

        Adapter adapter;
        LayoutManager layoutManager;
        /// <summary>
        /// The field starts null here, so GetItemAnimator returns null until an animator is set;
        /// AndroidX starts with a DefaultItemAnimator. In this stub the animator is only stored,
        /// and item changes are never animated.
        /// </summary>
        ItemAnimator itemAnimator;
        readonly List<ViewHolder> holders = new List<ViewHolder>();
        readonly Dictionary<int, Stack<ViewHolder>> pool = new Dictionary<int, Stack<ViewHolder>>();
        readonly List<ItemDecoration> decorations = new List<ItemDecoration>();
        readonly List<OnScrollListener> scrollListeners = new List<OnScrollListener>();
        readonly RecyclerObserver observer;
        readonly State state = new State();
        readonly Recycler recycler;

        public RecyclerView(Context context) : this(context, null) { }
        public RecyclerView(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }

        public RecyclerView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            observer = new RecyclerObserver(this);
            recycler = new Recycler(this);
        }

        public RecyclerView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            observer = new RecyclerObserver(this);
            recycler = new Recycler(this);
        }

        public int ScrollState { get; private set; }
        public bool HasFixedSize { get; private set; }
        /// <summary>
        /// This flag is only stored. The stub takes no part in nested scrolling, unlike AndroidX,
        /// which dispatches nested scroll and fling events to the parents when this is true.
        /// </summary>
        public virtual bool NestedScrollingEnabled { get; set; } = true;

        /// <summary>The first shown position, moved by the scroll calls.</summary>
        internal int FirstPosition { get; private set; }

        // How far the first shown row starts before the list's start; with it, the next layout puts the rows where they were.
        int firstOffset;
        // How far the rows are scrolled along the list at the last layout, and the most they can be.
        int scrolled, scrollRange;

        public virtual Adapter GetAdapter() => adapter;

        public virtual void SetAdapter(Adapter newAdapter)
        {
            if (adapter == newAdapter)
            {
                return;
            }
            var old = adapter;
            if (old != null)
            {
                old.UnregisterAdapterDataObserver(observer);
                RemoveAllHolders();
                pool.Clear();
                old.OnDetachedFromRecyclerView(this);
            }
            adapter = newAdapter;
            FirstPosition = firstOffset = 0;
            if (adapter != null)
            {
                adapter.RegisterAdapterDataObserver(observer);
                adapter.OnAttachedToRecyclerView(this);
            }
            Populate();
        }

        public virtual LayoutManager GetLayoutManager() => layoutManager;

        public virtual void SetLayoutManager(LayoutManager layout)
        {
            if (layoutManager == layout)
            {
                return;
            }
            if (layoutManager != null)
            {
                RemoveAllHolders();
                layoutManager.RecyclerView = null;
            }
            layoutManager = layout;
            if (layoutManager != null)
            {
                if (layoutManager.RecyclerView != null)
                {
                    throw new Java.Lang.IllegalArgumentException("LayoutManager " + layoutManager + " is already attached to a RecyclerView");
                }
                layoutManager.RecyclerView = this;
            }
            Populate();
        }

        public virtual ItemAnimator GetItemAnimator() => itemAnimator;
        public virtual void SetItemAnimator(ItemAnimator animator) { itemAnimator = animator; }
        /// <summary>
        /// The value is only stored, and the layout code here never reads it. AndroidX uses it to
        /// skip a full relayout when only adapter contents change.
        /// </summary>
        public virtual void SetHasFixedSize(bool hasFixedSize) { HasFixedSize = hasFixedSize; }

        /// <summary>
        /// Adding or removing a decoration here requests no layout, so new offsets take effect only
        /// at the next measure. AndroidX requests a layout and marks the decoration insets dirty.
        /// </summary>
        public virtual void AddItemDecoration(ItemDecoration decor) => decorations.Add(decor);
        public virtual void AddItemDecoration(ItemDecoration decor, int index) => decorations.Insert(index < 0 ? decorations.Count : index, decor);
        public virtual void RemoveItemDecoration(ItemDecoration decor) => decorations.Remove(decor);

        public virtual void AddOnScrollListener(OnScrollListener listener) => scrollListeners.Add(listener);
        public virtual void RemoveOnScrollListener(OnScrollListener listener) => scrollListeners.Remove(listener);

        public event EventHandler<ScrollStateChangedEventArgs> ScrollStateChanged;
        public event EventHandler<ScrollEventArgs> Scroll;

        public class ScrollStateChangedEventArgs : EventArgs
        {
            public ScrollStateChangedEventArgs(int newState) { NewState = newState; }
            public int NewState { get; }
        }

        public class ScrollEventArgs : EventArgs
        {
            public ScrollEventArgs(int dx, int dy) { Dx = dx; Dy = dy; }
            public int Dx { get; }
            public int Dy { get; }
        }

        public virtual void OnScrollStateChanged(int state) { }
        public virtual void OnScrolled(int dx, int dy) { }

        internal void SetScrollState(int newState)
        {
            if (ScrollState == newState)
            {
                return;
            }
            ScrollState = newState;
            if (newState != ScrollStateSettling)
            {
                settling++;
                layoutManager?.StopSmoothScroller();
            }
            layoutManager?.OnScrollStateChanged(newState);
            OnScrollStateChanged(newState);
            foreach (var listener in scrollListeners.ToList())
            {
                listener.OnScrollStateChanged(this, newState);
            }
            ScrollStateChanged?.Invoke(this, new ScrollStateChangedEventArgs(newState));
        }

        void DispatchScrolled(int dx, int dy)
        {
            OnScrolled(dx, dy);
            foreach (var listener in scrollListeners.ToList())
            {
                listener.OnScrolled(this, dx, dy);
            }
            Scroll?.Invoke(this, new ScrollEventArgs(dx, dy));
        }

        public virtual void ScrollToPosition(int position)
        {
            if (layoutManager == null)
            {
                return;
            }
            layoutManager.ScrollToPosition(position);
        }

        internal void JumpTo(int position)
        {
            var count = adapter?.ItemCount ?? 0;
            var target = Math.Max(0, Math.Min(position, count - 1));
            if (target == FirstPosition && firstOffset == 0)
            {
                return;
            }
            var delta = target - FirstPosition;
            FirstPosition = target;
            firstOffset = 0;
            RequestLayout();
            var vertical = layoutManager?.CanScrollVertically() ?? true;
            // The dx/dy given to the listeners here is the change in adapter position, not a
            // distance in pixels, unlike AndroidX, which reports pixels.
            DispatchScrolled(vertical ? 0 : delta, vertical ? delta : 0);
        }

        public virtual void SmoothScrollToPosition(int position)
        {
            if (layoutManager == null)
            {
                return;
            }
            layoutManager.SmoothScrollToPosition(this, state, position);
        }

        public virtual void SmoothScrollBy(int dx, int dy)
        {
            if (layoutManager == null)
            {
                return;
            }
            // The whole distance is applied at once on the next main-loop turn. AndroidX animates
            // it frame by frame.
            Settle(layoutManager.CanScrollHorizontally() ? dx : 0, layoutManager.CanScrollVertically() ? dy : 0);
        }

        /// <summary>The list settles by dx, dy on the next main-loop turn, unless a touch or another scroll stops it first.</summary>
        void Settle(int dx, int dy)
        {
            if (dx == 0 && dy == 0)
            {
                return;
            }
            SetScrollState(ScrollStateSettling);
            var settle = ++settling;
            new Handler(Looper.MainLooper).Post(() =>
            {
                if (settle != settling)
                {
                    return;
                }
                ScrollByInternal(dx, dy);
                SetScrollState(ScrollStateIdle);
            });
        }

        int settling;

        public virtual void ScrollBy(int x, int y)
        {
            if (layoutManager != null)
            {
                ScrollByInternal(layoutManager.CanScrollHorizontally() ? x : 0, layoutManager.CanScrollVertically() ? y : 0);
            }
        }

        /// <summary>The rows move along the list by as much of dx, dy as it can scroll (none past its first or last row), and
        /// the scroll listeners hear of what was scrolled.</summary>
        void ScrollByInternal(int dx, int dy)
        {
            bool vertical = !(layoutManager?.CanScrollHorizontally() ?? false);
            var consumed = Math.Max(0, Math.Min(scrolled + (vertical ? dy : dx), scrollRange)) - scrolled;
            if (consumed == 0)
            {
                return;
            }
            scrolled += consumed;
            foreach (var holder in holders)
            {
                var child = holder.ItemView;
                int x = vertical ? child.Left : child.Left - consumed, y = vertical ? child.Top - consumed : child.Top;
                child.Layout(x, y, x + child.Width, y + child.Height);
            }
            Anchor();
            DispatchScrolled(vertical ? 0 : consumed, vertical ? consumed : 0);
        }

        /// <summary>A fast enough fling along the list scrolls it as far as Android's friction lets it run.</summary>
        public virtual bool Fling(int velocityX, int velocityY)
        {
            if (layoutManager == null)
            {
                return false;
            }
            var canH = layoutManager.CanScrollHorizontally();
            var canV = layoutManager.CanScrollVertically();
            var configuration = ViewConfiguration.Get(Context);
            if (!canH || Math.Abs(velocityX) < configuration.ScaledMinimumFlingVelocity)
            {
                velocityX = 0;
            }
            if (!canV || Math.Abs(velocityY) < configuration.ScaledMinimumFlingVelocity)
            {
                velocityY = 0;
            }
            if (velocityX == 0 && velocityY == 0)
            {
                return false;
            }
            var max = configuration.ScaledMaximumFlingVelocity;
            // No nested pre-fling or OnFlingListener is consulted here. The computed distance is
            // applied in one step, whereas AndroidX runs it through an OverScroller animation over
            // many frames.
            Settle(FlingDistance(Math.Max(-max, Math.Min(velocityX, max))), FlingDistance(Math.Max(-max, Math.Min(velocityY, max))));
            return true;
        }

        /// <summary>How far a fling at this velocity runs (Android's OverScroller spline, scroll friction 0.015).</summary>
        int FlingDistance(int velocity)
        {
            if (velocity == 0)
            {
                return 0;
            }
            double decelerationRate = Math.Log(0.78) / Math.Log(0.9), physical = 0.015 * 9.80665 * 39.37 * Resources.DisplayMetrics.Density * 160 * 0.84;
            var deceleration = Math.Log(0.35 * Math.Abs(velocity) / physical);
            return Math.Sign(velocity) * (int)Math.Round(physical * Math.Exp(decelerationRate / (decelerationRate - 1) * deceleration));
        }

        public virtual void StopScroll()
        {
            layoutManager?.StopSmoothScroller();
            SetScrollState(ScrollStateIdle);
        }

        // The finger: where it went down, where the drag last took it, and its speed along the list.
        float initialTouchX, initialTouchY, lastTouchX, lastTouchY, trackedX, trackedY, velocityX, velocityY;
        long trackedTime;

        /// <summary>A move past the touch slop along the list starts a drag, which the list then takes from the row that had the
        /// down; a down while the list settles stops it and drags it.</summary>
        public override bool OnInterceptTouchEvent(MotionEvent e)
        {
            if (layoutManager == null)
            {
                return false;
            }
            // Only the first pointer is followed, and pointer-down and pointer-up actions are
            // ignored. AndroidX switches tracking to another pointer when the active one lifts.
            switch (e.ActionMasked)
            {
                case MotionEventActions.Down:
                    Press(e);
                    if (ScrollState == ScrollStateSettling)
                    {
                        SetScrollState(ScrollStateDragging);
                    }
                    break;
                case MotionEventActions.Move:
                    Track(e);
                    var slop = ViewConfiguration.Get(Context).ScaledTouchSlop;
                    if (ScrollState != ScrollStateDragging && ((layoutManager.CanScrollHorizontally() && Math.Abs(e.GetX() - initialTouchX) > slop)
                        || (layoutManager.CanScrollVertically() && Math.Abs(e.GetY() - initialTouchY) > slop)))
                    {
                        lastTouchX = e.GetX();
                        lastTouchY = e.GetY();
                        SetScrollState(ScrollStateDragging);
                    }
                    break;
                case MotionEventActions.Cancel:
                    StopScroll();
                    break;
            }
            return ScrollState == ScrollStateDragging;
        }

        public override bool ShouldDelayChildPressedState() => true;

        /// <summary>The rows follow the finger along the list, once it has moved past the touch slop; on release the list flings
        /// the way the finger went, or stops.</summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            if (layoutManager == null)
            {
                return false;
            }
            bool canH = layoutManager.CanScrollHorizontally(), canV = layoutManager.CanScrollVertically();
            switch (e.ActionMasked)
            {
                case MotionEventActions.Down:
                    Press(e);
                    break;
                case MotionEventActions.Move:
                    Track(e);
                    // The finger's speed comes from its last two samples only. AndroidX feeds
                    // every event into a VelocityTracker and computes the speed over recent
                    // history.
                    int dx = (int)(lastTouchX - e.GetX()), dy = (int)(lastTouchY - e.GetY());
                    if (ScrollState != ScrollStateDragging)
                    {
                        var slop = ViewConfiguration.Get(Context).ScaledTouchSlop;
                        dx = dx > 0 ? Math.Max(0, dx - slop) : Math.Min(0, dx + slop);
                        dy = dy > 0 ? Math.Max(0, dy - slop) : Math.Min(0, dy + slop);
                        if ((canH && dx != 0) || (canV && dy != 0))
                        {
                            SetScrollState(ScrollStateDragging);
                        }
                    }
                    if (ScrollState == ScrollStateDragging)
                    {
                        lastTouchX = e.GetX();
                        lastTouchY = e.GetY();
                        ScrollByInternal(canH ? dx : 0, canV ? dy : 0);
                    }
                    break;
                case MotionEventActions.Up:
                    Track(e);
                    var max = ViewConfiguration.Get(Context).ScaledMaximumFlingVelocity;
                    int flingX = canH ? (int)-Math.Max(-max, Math.Min(velocityX, max)) : 0, flingY = canV ? (int)-Math.Max(-max, Math.Min(velocityY, max)) : 0;
                    if (!((flingX != 0 || flingY != 0) && Fling(flingX, flingY)))
                    {
                        SetScrollState(ScrollStateIdle);
                    }
                    break;
                case MotionEventActions.Cancel:
                    StopScroll();
                    break;
            }
            return true;
        }

        void Press(MotionEvent e)
        {
            initialTouchX = lastTouchX = trackedX = e.GetX();
            initialTouchY = lastTouchY = trackedY = e.GetY();
            trackedTime = e.EventTime;
            velocityX = velocityY = 0;
        }

        // The finger's speed in pixels a second, from its last two places at different times.
        void Track(MotionEvent e)
        {
            if (e.EventTime > trackedTime)
            {
                velocityX = (e.GetX() - trackedX) * 1000f / (e.EventTime - trackedTime);
                velocityY = (e.GetY() - trackedY) * 1000f / (e.EventTime - trackedTime);
                trackedX = e.GetX();
                trackedY = e.GetY();
                trackedTime = e.EventTime;
            }
        }

        public ViewHolder GetChildViewHolder(View child) => child == null ? null : holders.FirstOrDefault(h => h.ItemView == child);
        public ViewHolder FindContainingViewHolder(View view)
        {
            while (view != null)
            {
                var holder = GetChildViewHolder(view);
                if (holder != null)
                {
                    return holder;
                }
                view = view.Parent as View;
            }
            return null;
        }

        public int GetChildAdapterPosition(View child) => GetChildViewHolder(child)?.AdapterPosition ?? NoPosition;
        public int GetChildLayoutPosition(View child) => GetChildViewHolder(child)?.LayoutPosition ?? NoPosition;
        public ViewHolder FindViewHolderForAdapterPosition(int position) => holders.FirstOrDefault(h => h.Position == position);
        /// <summary>
        /// Layout and adapter positions are always the same here because adapter updates are
        /// applied at once. In AndroidX they can differ while updates wait for the next layout.
        /// </summary>
        public ViewHolder FindViewHolderForLayoutPosition(int position) => FindViewHolderForAdapterPosition(position);

        internal IReadOnlyList<ViewHolder> Holders => holders;
        internal State CurrentState => state;

        /// <summary>A new adapter, layout manager or data set: the rows are made again; before the list's first measure, as on
        /// Android, at its first layout, once the list has its size.</summary>
        internal void Populate()
        {
            if (adapter == null || layoutManager == null)
            {
                return;
            }
            if (MeasuredWidth == 0 && MeasuredHeight == 0)
            {
                rowsDue = true;
                RequestLayout();
                return;
            }
            MakeRows();
        }

        bool rowsDue;

        // The items: one holder per adapter position, each bound and added as a child.
        void MakeRows()
        {
            rowsDue = false;
            var count = adapter.ItemCount;
            state.ItemCount = count;
            // Every adapter position gets a bound holder and a child view, not just the rows on
            // screen as in AndroidX. A large adapter therefore creates and binds all of its items.
            for (var position = 0; position < count; position++)
            {
                var type = adapter.GetItemViewType(position);
                if (position < holders.Count)
                {
                    var holder = holders[position];
                    if (holder.ItemViewType != type)
                    {
                        RemoveHolderAt(position);
                        InsertHolder(position, type);
                    }
                    else
                    {
                        Bind(holder, position);
                    }
                }
                else
                {
                    InsertHolder(position, type);
                }
            }
            while (holders.Count > count)
            {
                RemoveHolderAt(holders.Count - 1);
            }
            if (FirstPosition >= count)
            {
                FirstPosition = Math.Max(0, count - 1);
                firstOffset = 0;
            }
            layoutManager.OnLayoutCompleted(state);
        }

        void InsertHolder(int position, int type)
        {
            ViewHolder holder = null;
            if (pool.TryGetValue(type, out var stack) && stack.Count > 0)
            {
                holder = stack.Pop();
            }
            holder ??= adapter.CreateViewHolder(this, type);
            holder.Owner = this;
            holders.Insert(position, holder);
            Renumber(position);
            Bind(holder, position);
            var itemParams = holder.ItemView.LayoutParameters;
            if (!(itemParams is LayoutParams))
            {
                holder.ItemView.LayoutParameters = itemParams is ViewGroup.MarginLayoutParams margins ? new LayoutParams(margins)
                    : itemParams != null ? new LayoutParams(itemParams)
                    : layoutManager.GenerateDefaultLayoutParams();
            }
            ((LayoutParams)holder.ItemView.LayoutParameters).Holder = holder;
            AddView(holder.ItemView, position);
            // The attach callback is made here as soon as the holder is added. Nothing here makes
            // a matching call when the list itself is later attached to or detached from a window.
            adapter.OnViewAttachedToWindow(holder);
        }

        void Bind(ViewHolder holder, int position, IList<Java.Lang.Object> payloads = null)
        {
            holder.Position = position;
            holder.ItemViewType = adapter.GetItemViewType(position);
            holder.ItemId = adapter.HasStableIds ? adapter.GetItemId(position) : NoId;
            if (holder.ItemView.LayoutParameters is LayoutParams lp)
            {
                lp.Holder = holder;
            }
            adapter.BindViewHolder(holder, position, payloads);
        }

        void RemoveHolderAt(int index)
        {
            var holder = holders[index];
            holders.RemoveAt(index);
            RemoveView(holder.ItemView);
            adapter?.OnViewDetachedFromWindow(holder);
            holder.Position = NoPosition;
            if (holder.IsRecyclable)
            {
                adapter?.OnViewRecycled(holder);
                if (!pool.TryGetValue(holder.ItemViewType, out var stack))
                {
                    pool[holder.ItemViewType] = stack = new Stack<ViewHolder>();
                }
                stack.Push(holder);
            }
            Renumber(index);
        }

        void RemoveAllHolders()
        {
            while (holders.Count > 0)
            {
                RemoveHolderAt(holders.Count - 1);
            }
        }

        void Renumber(int from)
        {
            for (var i = from; i < holders.Count; i++)
            {
                holders[i].Position = i;
            }
        }

        void ItemsChanged(int start, int count, Java.Lang.Object payload)
        {
            if (adapter == null || layoutManager == null || rowsDue)
            {
                return;
            }
            var payloads = payload == null ? new List<Java.Lang.Object>() : new List<Java.Lang.Object> { payload };
            for (var i = start; i < start + count && i < holders.Count; i++)
            {
                if (holders[i].ItemViewType != adapter.GetItemViewType(i))
                {
                    RemoveHolderAt(i);
                    InsertHolder(i, adapter.GetItemViewType(i));
                }
                else
                {
                    Bind(holders[i], i, payloads);
                }
            }
        }

        void ItemsInserted(int start, int count)
        {
            if (adapter == null || layoutManager == null || rowsDue)
            {
                return;
            }
            if (start > holders.Count)
            {
                Populate();
                return;
            }
            for (var i = 0; i < count; i++)
            {
                InsertHolder(start + i, adapter.GetItemViewType(start + i));
            }
            state.ItemCount = adapter.ItemCount;
        }

        void ItemsRemoved(int start, int count)
        {
            if (adapter == null || layoutManager == null || rowsDue)
            {
                return;
            }
            for (var i = 0; i < count && start < holders.Count; i++)
            {
                RemoveHolderAt(start);
            }
            state.ItemCount = adapter.ItemCount;
        }

        void ItemMoved(int from, int to)
        {
            if (adapter == null || layoutManager == null || rowsDue || from >= holders.Count || to >= holders.Count)
            {
                Populate();
                return;
            }
            var holder = holders[from];
            holders.RemoveAt(from);
            holders.Insert(to, holder);
            RemoveView(holder.ItemView);
            AddView(holder.ItemView, to);
            Renumber(Math.Min(from, to));
        }

        /// <summary>Each row measured as the layout manager does (along the list a row wrapping its content takes the size it needs; a
        /// grid's cells share the width in its span count), within its decorations' offsets; a list wrapping its rows is as big as they are.</summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            bool vertical = !(layoutManager?.CanScrollHorizontally() ?? false);
            int spans = Math.Max(1, (layoutManager as GridLayoutManager)?.SpanCount ?? 1);
            if (rowsDue)
            {
                SetMeasuredDimension(MeasureSpec.GetMode(widthMeasureSpec) == MeasureSpecMode.Unspecified ? PaddingLeft + PaddingRight : MeasureSpec.GetSize(widthMeasureSpec),
                    MeasureSpec.GetMode(heightMeasureSpec) == MeasureSpecMode.Unspecified ? PaddingTop + PaddingBottom : MeasureSpec.GetSize(heightMeasureSpec));
                MakeRows();
            }
            int acrossSpec = vertical ? widthMeasureSpec : heightMeasureSpec, alongSpec = vertical ? heightMeasureSpec : widthMeasureSpec;
            int acrossPadding = vertical ? PaddingLeft + PaddingRight : PaddingTop + PaddingBottom, alongPadding = vertical ? PaddingTop + PaddingBottom : PaddingLeft + PaddingRight;
            if (spans > 1)
            {
                acrossSpec = MeasureSpec.MakeMeasureSpec(Math.Max(0, MeasureSpec.GetSize(acrossSpec) - acrossPadding) / spans, MeasureSpecMode.Exactly);
                acrossPadding = 0;
            }
            int along = 0, across = 0, line = 0;
            for (var i = 0; i < holders.Count && layoutManager != null; i++)
            {
                var child = holders[i].ItemView;
                var lp = (LayoutParams)child.LayoutParameters;
                var insets = lp.DecorInsets;
                insets.Set(0, 0, 0, 0);
                foreach (var decoration in decorations)
                {
                    var rect = new Rect();
                    decoration.GetItemOffsets(rect, child, this, state);
                    insets.Set(insets.Left + rect.Left, insets.Top + rect.Top, insets.Right + rect.Right, insets.Bottom + rect.Bottom);
                }
                int acrossUsed = vertical ? lp.LeftMargin + lp.RightMargin + insets.Left + insets.Right : lp.TopMargin + lp.BottomMargin + insets.Top + insets.Bottom;
                int alongUsed = vertical ? lp.TopMargin + lp.BottomMargin + insets.Top + insets.Bottom : lp.LeftMargin + lp.RightMargin + insets.Left + insets.Right;
                int acrossChild = GetChildMeasureSpec(acrossSpec, acrossPadding + acrossUsed, vertical ? lp.Width : lp.Height);
                int alongSize = vertical ? lp.Height : lp.Width;
                int alongChild = alongSize >= 0 ? MeasureSpec.MakeMeasureSpec(alongSize, MeasureSpecMode.Exactly)
                    : alongSize == LayoutParams.MatchParent && MeasureSpec.GetMode(alongSpec) != MeasureSpecMode.Unspecified
                        ? MeasureSpec.MakeMeasureSpec(Math.Max(0, MeasureSpec.GetSize(alongSpec) - alongPadding - alongUsed), MeasureSpec.GetMode(alongSpec))
                        : MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                child.Measure(vertical ? acrossChild : alongChild, vertical ? alongChild : acrossChild);
                line = Math.Max(line, (vertical ? child.MeasuredHeight : child.MeasuredWidth) + alongUsed);
                across = Math.Max(across, (vertical ? child.MeasuredWidth : child.MeasuredHeight) + acrossUsed);
                if (i % spans == spans - 1 || i == holders.Count - 1)
                {
                    along += line;
                    line = 0;
                }
            }
            int width = (vertical ? across * spans : along) + PaddingLeft + PaddingRight, height = (vertical ? along : across * spans) + PaddingTop + PaddingBottom;
            SetMeasuredDimension(ResolveSize(Math.Max(width, MinimumWidth), widthMeasureSpec), ResolveSize(Math.Max(height, MinimumHeight), heightMeasureSpec));
        }

        /// <summary>The rows one after another along the list (a grid's lines of span count cells), from where the first shown row
        /// was, leaving no space after the last row when the rows are longer than the list.</summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            if (layoutManager == null)
            {
                return;
            }
            bool vertical = !layoutManager.CanScrollHorizontally();
            int spans = Math.Max(1, (layoutManager as GridLayoutManager)?.SpanCount ?? 1);
            int cell = (vertical ? Width - PaddingLeft - PaddingRight : Height - PaddingTop - PaddingBottom) / spans;
            var starts = new int[(holders.Count + spans - 1) / spans + 1];
            for (var i = 0; i < holders.Count; i++)
            {
                var child = holders[i].ItemView;
                var lp = (LayoutParams)child.LayoutParameters;
                starts[i / spans + 1] = Math.Max(starts[i / spans + 1], starts[i / spans] + (vertical ? child.MeasuredHeight + lp.TopMargin + lp.BottomMargin + lp.DecorInsets.Top + lp.DecorInsets.Bottom
                    : child.MeasuredWidth + lp.LeftMargin + lp.RightMargin + lp.DecorInsets.Left + lp.DecorInsets.Right));
            }
            scrollRange = Math.Max(0, starts[starts.Length - 1] - (vertical ? Height - PaddingTop - PaddingBottom : Width - PaddingLeft - PaddingRight));
            var offset = scrolled = Math.Max(0, Math.Min(starts[Math.Min(FirstPosition / spans, starts.Length - 1)] + firstOffset, scrollRange));
            for (var i = 0; i < holders.Count; i++)
            {
                var child = holders[i].ItemView;
                var lp = (LayoutParams)child.LayoutParameters;
                int along = starts[i / spans] - offset, across = i % spans * cell;
                int x = PaddingLeft + lp.LeftMargin + lp.DecorInsets.Left + (vertical ? across : along);
                int y = PaddingTop + lp.TopMargin + lp.DecorInsets.Top + (vertical ? along : across);
                child.Layout(x, y, x + child.MeasuredWidth, y + child.MeasuredHeight);
            }
            Anchor();
        }

        /// <summary>The first row shown, in whole or in part, and how far it starts before the list's start.</summary>
        void Anchor()
        {
            bool vertical = !(layoutManager?.CanScrollHorizontally() ?? false);
            int spans = Math.Max(1, (layoutManager as GridLayoutManager)?.SpanCount ?? 1);
            for (var i = 0; i < holders.Count; i++)
            {
                var child = holders[i].ItemView;
                var lp = (LayoutParams)child.LayoutParameters;
                if ((vertical ? child.Bottom + lp.BottomMargin + lp.DecorInsets.Bottom - PaddingTop : child.Right + lp.RightMargin + lp.DecorInsets.Right - PaddingLeft) > 0)
                {
                    var first = holders[i - i % spans].ItemView;
                    var firstParams = (LayoutParams)first.LayoutParameters;
                    FirstPosition = i - i % spans;
                    firstOffset = vertical ? PaddingTop - (first.Top - firstParams.TopMargin - firstParams.DecorInsets.Top) : PaddingLeft - (first.Left - firstParams.LeftMargin - firstParams.DecorInsets.Left);
                    return;
                }
            }
        }

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() =>
            layoutManager?.GenerateDefaultLayoutParams() ?? new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);

        protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) =>
            p is ViewGroup.MarginLayoutParams margins ? new LayoutParams(margins) : new LayoutParams(p);

        protected override bool CheckLayoutParams(ViewGroup.LayoutParams p) => p is LayoutParams;

        sealed class RecyclerObserver : AdapterDataObserver
        {
            readonly RecyclerView owner;
            public RecyclerObserver(RecyclerView owner) { this.owner = owner; }
            public override void OnChanged() => owner.Populate();
            public override void OnItemRangeChanged(int positionStart, int itemCount) => owner.ItemsChanged(positionStart, itemCount, null);
            public override void OnItemRangeChanged(int positionStart, int itemCount, Java.Lang.Object payload) => owner.ItemsChanged(positionStart, itemCount, payload);
            public override void OnItemRangeInserted(int positionStart, int itemCount) => owner.ItemsInserted(positionStart, itemCount);
            public override void OnItemRangeRemoved(int positionStart, int itemCount) => owner.ItemsRemoved(positionStart, itemCount);
            public override void OnItemRangeMoved(int fromPosition, int toPosition, int itemCount)
            {
                for (var i = 0; i < itemCount; i++)
                {
                    owner.ItemMoved(fromPosition + i, toPosition + i);
                }
            }
        }
    }
}
