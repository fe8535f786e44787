// Stand-in for AndroidX: androidx.recyclerview.widget.RecyclerView's parts (Adapter, ViewHolder, LayoutManager, decorations, scrolling).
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
    public partial class RecyclerView
    {
        /// <summary>Hands out the items: creates a view holder for a type and binds it to a position.</summary>
        [Register("androidx/recyclerview/widget/RecyclerView$Adapter")]
        public abstract class Adapter : Java.Lang.Object
        {
            readonly List<AdapterDataObserver> observers = new List<AdapterDataObserver>();

            protected Adapter() { }
            protected Adapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

            public abstract int ItemCount { get; }
            public bool HasStableIds { get; private set; }

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public virtual void OnBindViewHolder(ViewHolder holder, int position, IList<Java.Lang.Object> payloads) => OnBindViewHolder(holder, position);

            public virtual int GetItemViewType(int position) => 0;
            public virtual long GetItemId(int position) => NoId;
            /// <summary>
            /// No check here; the library throws IllegalStateException if this is called while
            /// observers are registered.
            /// </summary>
            public virtual void SetHasStableIds(bool hasStableIds) { HasStableIds = hasStableIds; }

            public ViewHolder CreateViewHolder(ViewGroup parent, int viewType)
            {
                var holder = OnCreateViewHolder(parent, viewType);
                if (holder == null)
                {
                    throw new Java.Lang.IllegalStateException("ViewHolder views must not be null");
                }
                if (holder.ItemView.Parent != null)
                {
                    throw new Java.Lang.IllegalStateException("ViewHolder views must not be attached when created.");
                }
                holder.ItemViewType = viewType;
                return holder;
            }

            public void BindViewHolder(ViewHolder holder, int position) => BindViewHolder(holder, position, null);

            internal void BindViewHolder(ViewHolder holder, int position, IList<Java.Lang.Object> payloads)
            {
                // ItemId is never set here, even with stable IDs; the library copies GetItemId
                // into the holder when it binds.
                holder.Position = position;
                OnBindViewHolder(holder, position, payloads ?? new List<Java.Lang.Object>());
            }

            public virtual void OnViewRecycled(Java.Lang.Object holder) { }
            public virtual void OnViewAttachedToWindow(Java.Lang.Object holder) { }
            public virtual void OnViewDetachedFromWindow(Java.Lang.Object holder) { }
            public virtual void OnAttachedToRecyclerView(RecyclerView recyclerView) { }
            public virtual void OnDetachedFromRecyclerView(RecyclerView recyclerView) { }

            public virtual void RegisterAdapterDataObserver(AdapterDataObserver observer)
            {
                // A duplicate is ignored silently here, and Unregister ignores an unknown
                // observer; Android's Observable throws IllegalStateException in both cases.
                if (!observers.Contains(observer))
                {
                    observers.Add(observer);
                }
            }

            public virtual void UnregisterAdapterDataObserver(AdapterDataObserver observer) => observers.Remove(observer);

            public virtual void NotifyDataSetChanged() => Each(o => o.OnChanged());
            public void NotifyItemChanged(int position) => Each(o => o.OnItemRangeChanged(position, 1));
            public void NotifyItemChanged(int position, Java.Lang.Object payload) => Each(o => o.OnItemRangeChanged(position, 1, payload));
            public void NotifyItemRangeChanged(int positionStart, int itemCount) => Each(o => o.OnItemRangeChanged(positionStart, itemCount));
            public void NotifyItemRangeChanged(int positionStart, int itemCount, Java.Lang.Object payload) => Each(o => o.OnItemRangeChanged(positionStart, itemCount, payload));
            public void NotifyItemInserted(int position) => Each(o => o.OnItemRangeInserted(position, 1));
            public void NotifyItemRangeInserted(int positionStart, int itemCount) => Each(o => o.OnItemRangeInserted(positionStart, itemCount));
            public void NotifyItemRemoved(int position) => Each(o => o.OnItemRangeRemoved(position, 1));
            public void NotifyItemRangeRemoved(int positionStart, int itemCount) => Each(o => o.OnItemRangeRemoved(positionStart, itemCount));
            public void NotifyItemMoved(int fromPosition, int toPosition) => Each(o => o.OnItemRangeMoved(fromPosition, toPosition, 1));

            void Each(Action<AdapterDataObserver> action)
            {
                foreach (var observer in observers.ToList())
                {
                    action(observer);
                }
            }
        }

        [Register("androidx/recyclerview/widget/RecyclerView$AdapterDataObserver")]
        public abstract class AdapterDataObserver : Java.Lang.Object
        {
            public virtual void OnChanged() { }
            public virtual void OnItemRangeChanged(int positionStart, int itemCount) { }
            public virtual void OnItemRangeChanged(int positionStart, int itemCount, Java.Lang.Object payload) => OnItemRangeChanged(positionStart, itemCount);
            public virtual void OnItemRangeInserted(int positionStart, int itemCount) { }
            public virtual void OnItemRangeRemoved(int positionStart, int itemCount) { }
            public virtual void OnItemRangeMoved(int fromPosition, int toPosition, int itemCount) { }
        }

        /// <summary>One item's view and its current position.</summary>
        [Register("androidx/recyclerview/widget/RecyclerView$ViewHolder")]
        public abstract class ViewHolder : Java.Lang.Object
        {
            /// <summary>
            /// A plain flag here; the library counts nested SetIsRecyclable calls, so one true
            /// undoes only one false.
            /// </summary>
            bool recyclable = true;

            protected ViewHolder(View itemView)
            {
                ItemView = itemView ?? throw new Java.Lang.IllegalArgumentException("itemView may not be null");
            }

            protected ViewHolder(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

            public View ItemView { get; set; }
            internal RecyclerView Owner { get; set; }
            internal int Position { get; set; } = NoPosition;

            /// <summary>
            /// All three positions give the same value here; in the library they can differ while
            /// adapter updates are pending or adapters are nested.
            /// </summary>
            public int AdapterPosition => Position;
            public int LayoutPosition => Position;
            public int BindingAdapterPosition => Position;
            public long ItemId { get; internal set; } = NoId;
            public int ItemViewType { get; internal set; }
            public bool IsRecyclable => recyclable;

            public void SetIsRecyclable(bool recyclable) { this.recyclable = recyclable; }

            public override string ToString() => GetType().Name + "{position=" + Position + "}";
        }

        [Register("androidx/recyclerview/widget/RecyclerView$State")]
        public class State : Java.Lang.Object
        {
            public int ItemCount { get; internal set; }
            public int TargetScrollPosition { get; internal set; } = NoPosition;
        }

        [Register("androidx/recyclerview/widget/RecyclerView$Recycler")]
        public sealed class Recycler : Java.Lang.Object
        {
            readonly RecyclerView owner;
            internal Recycler(RecyclerView owner) { this.owner = owner; }

            /// <summary>
            /// Returns only a view that a holder already bound, and null otherwise; the library's
            /// Recycler creates and binds a view when none exists.
            /// </summary>
            public View GetViewForPosition(int position) => owner.FindViewHolderForAdapterPosition(position)?.ItemView;
        }

        [Register("androidx/recyclerview/widget/RecyclerView$LayoutParams")]
        public class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs) { }
            public LayoutParams(ViewGroup.MarginLayoutParams source) : base(source) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public LayoutParams(LayoutParams source) : base(source) { }

            internal ViewHolder Holder { get; set; }
            internal Rect DecorInsets { get; } = new Rect();

            public int ViewAdapterPosition => Holder?.AdapterPosition ?? NoPosition;
            public int ViewLayoutPosition => Holder?.LayoutPosition ?? NoPosition;
        }

        /// <summary>Adds offsets and drawing around items.</summary>
        [Register("androidx/recyclerview/widget/RecyclerView$ItemDecoration")]
        public abstract class ItemDecoration : Java.Lang.Object
        {
            protected ItemDecoration() { }
            protected ItemDecoration(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

            public virtual void GetItemOffsets(Rect outRect, View view, RecyclerView parent, State state) => outRect.Set(0, 0, 0, 0);
            public virtual void OnDraw(Canvas c, RecyclerView parent, State state) { }
        }

        [Register("androidx/recyclerview/widget/RecyclerView$ItemAnimator")]
        public abstract class ItemAnimator : Java.Lang.Object
        {
        }

        [Register("androidx/recyclerview/widget/RecyclerView$OnScrollListener")]
        public abstract class OnScrollListener : Java.Lang.Object
        {
            protected OnScrollListener() { }
            protected OnScrollListener(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

            public virtual void OnScrollStateChanged(RecyclerView recyclerView, int newState) { }
            public virtual void OnScrolled(RecyclerView recyclerView, int dx, int dy) { }
        }

        /// <summary>Moves the list to a target position; here it finds the target on the next main-loop turn (after the list's layout, when one is due).</summary>
        [Register("androidx/recyclerview/widget/RecyclerView$SmoothScroller")]
        public abstract class SmoothScroller : Java.Lang.Object
        {
            protected SmoothScroller() { }
            protected SmoothScroller(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

            public int TargetPosition { get; set; } = NoPosition;
            public bool IsRunning { get; private set; }
            public LayoutManager LayoutManager { get; private set; }
            public int ChildCount => LayoutManager?.ChildCount ?? 0;

            internal void Start(RecyclerView recyclerView, LayoutManager layoutManager)
            {
                LayoutManager = layoutManager;
                if (TargetPosition == NoPosition)
                {
                    throw new Java.Lang.IllegalArgumentException("Invalid target position");
                }
                IsRunning = true;
                recyclerView.CurrentState.TargetScrollPosition = TargetPosition;
                OnStart();
                Step(recyclerView, layoutManager, true);
            }

            /// <summary>On the next main-loop turn, a target row laid out is scrolled by the distance OnTargetFound gives (none
            /// when it shows whole: no move, no layout, the list stays idle); one not laid out is brought in first, then its
            /// distance applied once the list is laid out.</summary>
            void Step(RecyclerView recyclerView, LayoutManager layoutManager, bool first) => new Handler(Looper.MainLooper).Post(() =>
            {
                if (!IsRunning)
                {
                    return;
                }
                var target = layoutManager.FindViewByPosition(TargetPosition);
                if (first && (target == null || recyclerView.IsLayoutRequested))
                {
                    if (target == null)
                    {
                        // Jumps straight to the target instead of stepping toward it, so
                        // OnSeekTargetStep is never called here; the library calls it on each
                        // scroll step until the target is laid out.
                        recyclerView.JumpTo(TargetPosition);
                    }
                    Step(recyclerView, layoutManager, false);
                    return;
                }
                var action = new Action(0, 0);
                if (target != null && !recyclerView.IsLayoutRequested)
                {
                    OnTargetFound(target, recyclerView.CurrentState, action);
                }
                Stop();
                // The action's Duration is not passed on, so no animation over time takes place
                // here.
                recyclerView.Settle(action.Dx, action.Dy);
            });

            public void Stop()
            {
                if (!IsRunning)
                {
                    return;
                }
                IsRunning = false;
                OnStop();
                if (LayoutManager?.RecyclerView != null)
                {
                    LayoutManager.RecyclerView.CurrentState.TargetScrollPosition = NoPosition;
                }
                if (LayoutManager?.CurrentSmoothScroller == this)
                {
                    LayoutManager.CurrentSmoothScroller = null;
                }
            }

            public virtual PointF ComputeScrollVectorForPosition(int targetPosition) =>
                (LayoutManager as IScrollVectorProvider)?.ComputeScrollVectorForPosition(targetPosition);

            protected abstract void OnStart();
            protected abstract void OnStop();
            protected abstract void OnSeekTargetStep(int dx, int dy, State state, Action action);
            protected abstract void OnTargetFound(View targetView, State state, Action action);

            public interface IScrollVectorProvider : IJavaObject
            {
                PointF ComputeScrollVectorForPosition(int targetPosition);
            }

            [Register("androidx/recyclerview/widget/RecyclerView$SmoothScroller$Action")]
            public class Action : Java.Lang.Object
            {
                public Action(int dx, int dy) { Dx = dx; Dy = dy; }
                public Action(int dx, int dy, int duration) : this(dx, dy) { Duration = duration; }
                public int Dx { get; set; }
                public int Dy { get; set; }
                public int Duration { get; set; }
                public void Update(int dx, int dy, int duration, Android.Views.Animations.IInterpolator interpolator)
                {
                    Dx = dx;
                    Dy = dy;
                    Duration = duration;
                }
            }
        }

        /// <summary>Places the items; here it answers the questions about them from the RecyclerView's holders.</summary>
        [Register("androidx/recyclerview/widget/RecyclerView$LayoutManager")]
        public abstract class LayoutManager : Java.Lang.Object
        {
            protected LayoutManager() { }
            protected LayoutManager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

            internal RecyclerView RecyclerView { get; set; }
            internal SmoothScroller CurrentSmoothScroller { get; set; }

            public int ChildCount => RecyclerView?.ChildCount ?? 0;
            public int ItemCount => RecyclerView?.GetAdapter()?.ItemCount ?? 0;
            public int Width => RecyclerView?.Width ?? 0;
            public int Height => RecyclerView?.Height ?? 0;
            public int PaddingLeft => RecyclerView?.PaddingLeft ?? 0;
            public int PaddingRight => RecyclerView?.PaddingRight ?? 0;
            public int PaddingTop => RecyclerView?.PaddingTop ?? 0;
            public int PaddingBottom => RecyclerView?.PaddingBottom ?? 0;
            public bool IsSmoothScrolling => CurrentSmoothScroller?.IsRunning == true;

            public abstract LayoutParams GenerateDefaultLayoutParams();
            public virtual bool CanScrollHorizontally() => false;
            public virtual bool CanScrollVertically() => false;
            public virtual void OnLayoutChildren(Recycler recycler, State state) { }
            public virtual void OnLayoutCompleted(State state) { }
            public virtual void OnScrollStateChanged(int state) { }

            public View GetChildAt(int index) => RecyclerView?.GetChildAt(index);
            public int GetPosition(View view) => RecyclerView?.GetChildLayoutPosition(view) ?? NoPosition;
            public int GetItemViewType(View view) => RecyclerView?.GetChildViewHolder(view)?.ItemViewType ?? InvalidType;
            public virtual View FindViewByPosition(int position) => RecyclerView?.FindViewHolderForAdapterPosition(position)?.ItemView;

            /// <summary>
            /// This base class jumps to the position; the library's base method does nothing and
            /// leaves scrolling to subclasses.
            /// </summary>
            public virtual void ScrollToPosition(int position) => RecyclerView?.JumpTo(position);

            public virtual void SmoothScrollToPosition(RecyclerView recyclerView, State state, int position)
            {
            }

            public virtual void StartSmoothScroll(SmoothScroller smoothScroller)
            {
                if (CurrentSmoothScroller != null && CurrentSmoothScroller != smoothScroller && CurrentSmoothScroller.IsRunning)
                {
                    CurrentSmoothScroller.Stop();
                }
                CurrentSmoothScroller = smoothScroller;
                if (RecyclerView != null)
                {
                    smoothScroller.Start(RecyclerView, this);
                }
            }

            internal void StopSmoothScroller() => CurrentSmoothScroller?.Stop();

            public void RequestLayout() => RecyclerView?.RequestLayout();
        }
    }

    /// <summary>Items in one row or column.</summary>
    [Register("androidx/recyclerview/widget/LinearLayoutManager")]
    public class LinearLayoutManager : RecyclerView.LayoutManager, RecyclerView.SmoothScroller.IScrollVectorProvider
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;
        public const int InvalidOffset = int.MinValue;

        public LinearLayoutManager(Context context) : this(context, Vertical, false) { }

        public LinearLayoutManager(Context context, int orientation, bool reverseLayout)
        {
            Context = context;
            Orientation = orientation;
            ReverseLayout = reverseLayout;
        }

        /// <summary>
        /// The attributes are ignored here; the library reads orientation and reverse layout from
        /// them.
        /// </summary>
        public LinearLayoutManager(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context) { }
        protected LinearLayoutManager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        protected Context Context { get; }
        public virtual int Orientation { get; set; }
        public virtual bool ReverseLayout { get; set; }

        public override RecyclerView.LayoutParams GenerateDefaultLayoutParams() =>
            new RecyclerView.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

        public override bool CanScrollHorizontally() => Orientation == Horizontal;
        public override bool CanScrollVertically() => Orientation == Vertical;

        public virtual PointF ComputeScrollVectorForPosition(int targetPosition)
        {
            if (ChildCount == 0)
            {
                return null;
            }
            var first = RecyclerView?.FirstPosition ?? 0;
            var direction = (targetPosition < first) != ReverseLayout ? -1 : 1;
            return Orientation == Horizontal ? new PointF(direction, 0) : new PointF(0, direction);
        }

        public override void SmoothScrollToPosition(RecyclerView recyclerView, RecyclerView.State state, int position)
        {
            var scroller = new LinearSmoothScroller(recyclerView.Context) { TargetPosition = position };
            StartSmoothScroll(scroller);
        }

        public virtual int FindFirstVisibleItemPosition() => FindVisible(false, true);
        public virtual int FindFirstCompletelyVisibleItemPosition() => FindVisible(true, true);
        public virtual int FindLastVisibleItemPosition() => FindVisible(false, false);
        public virtual int FindLastCompletelyVisibleItemPosition() => FindVisible(true, false);

        /// <summary>The position of the first (or last) row that lies between the list's paddings in part (or wholly), from
        /// where the rows are, with their margins and decorations.</summary>
        int FindVisible(bool completely, bool first)
        {
            var found = RecyclerView.NoPosition;
            bool vertical = Orientation == Vertical;
            int start = vertical ? PaddingTop : PaddingLeft, end = vertical ? Height - PaddingBottom : Width - PaddingRight;
            for (var i = 0; i < ChildCount && (found == RecyclerView.NoPosition || !first); i++)
            {
                var child = GetChildAt(i);
                var lp = (RecyclerView.LayoutParams)child.LayoutParameters;
                int childStart = vertical ? child.Top - lp.TopMargin - lp.DecorInsets.Top : child.Left - lp.LeftMargin - lp.DecorInsets.Left;
                int childEnd = vertical ? child.Bottom + lp.BottomMargin + lp.DecorInsets.Bottom : child.Right + lp.RightMargin + lp.DecorInsets.Right;
                if (completely ? childStart >= start && childEnd <= end : childStart < end && childEnd > start)
                {
                    found = GetPosition(child);
                }
            }
            return found;
        }
    }

    [Register("androidx/recyclerview/widget/GridLayoutManager")]
    public class GridLayoutManager : LinearLayoutManager
    {
        /// <summary>
        /// SpanCount is only stored and items are placed as in LinearLayoutManager; the library
        /// lays out SpanCount items per row and throws IllegalArgumentException for a span count
        /// below 1.
        /// </summary>
        public GridLayoutManager(Context context, int spanCount) : base(context) { SpanCount = spanCount; }
        public GridLayoutManager(Context context, int spanCount, int orientation, bool reverseLayout) : base(context, orientation, reverseLayout) { SpanCount = spanCount; }
        protected GridLayoutManager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public virtual int SpanCount { get; set; }
    }

    /// <summary>Scrolls to a target position along a straight line.</summary>
    [Register("androidx/recyclerview/widget/LinearSmoothScroller")]
    public class LinearSmoothScroller : RecyclerView.SmoothScroller
    {
        public const int SnapToStart = -1;
        public const int SnapToEnd = 1;
        public const int SnapToAny = 0;

        readonly DisplayMetrics displayMetrics;

        public LinearSmoothScroller(Context context)
        {
            // A null context gives zero time later, so OnTargetFound leaves the action at zero and
            // nothing moves; the library's constructor reads the context's resources at once.
            displayMetrics = context?.Resources?.DisplayMetrics;
        }

        protected LinearSmoothScroller(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        protected virtual int HorizontalSnapPreference => SnapToAny;
        protected virtual int VerticalSnapPreference => SnapToAny;

        /// <summary>Milliseconds it takes to scroll one pixel.</summary>
        protected virtual float CalculateSpeedPerPixel(DisplayMetrics displayMetrics) => 25f / (float)displayMetrics.DensityDpi;

        protected virtual int CalculateTimeForScrolling(int dx)
        {
            var speed = displayMetrics != null ? CalculateSpeedPerPixel(displayMetrics) : 0f;
            return (int)Math.Ceiling(Math.Abs(dx) * speed);
        }

        protected virtual int CalculateTimeForDeceleration(int dx) => (int)Math.Ceiling(CalculateTimeForScrolling(dx) / .3356);

        public virtual int CalculateDtToFit(int viewStart, int viewEnd, int boxStart, int boxEnd, int snapPreference)
        {
            switch (snapPreference)
            {
                case SnapToStart:
                    return boxStart - viewStart;
                case SnapToEnd:
                    return boxEnd - viewEnd;
                default:
                    var dtStart = boxStart - viewStart;
                    if (dtStart > 0)
                    {
                        return dtStart;
                    }
                    var dtEnd = boxEnd - viewEnd;
                    return dtEnd < 0 ? dtEnd : 0;
            }
        }

        protected override void OnStart() { }
        protected override void OnStop() { }
        protected override void OnSeekTargetStep(int dx, int dy, RecyclerView.State state, Action action) { }

        protected override void OnTargetFound(View targetView, RecyclerView.State state, Action action)
        {
            var dx = LayoutManager != null && LayoutManager.CanScrollHorizontally()
                ? CalculateDtToFit(targetView.Left, targetView.Right, LayoutManager.PaddingLeft, LayoutManager.Width - LayoutManager.PaddingRight, HorizontalSnapPreference) : 0;
            var dy = LayoutManager != null && LayoutManager.CanScrollVertically()
                ? CalculateDtToFit(targetView.Top, targetView.Bottom, LayoutManager.PaddingTop, LayoutManager.Height - LayoutManager.PaddingBottom, VerticalSnapPreference) : 0;
            var time = CalculateTimeForDeceleration((int)Math.Sqrt(dx * dx + dy * dy));
            if (time > 0)
            {
                action.Update(-dx, -dy, time, null);
            }
        }
    }

    /// <summary>Draws a divider between the items.</summary>
    [Register("androidx/recyclerview/widget/DividerItemDecoration")]
    public class DividerItemDecoration : RecyclerView.ItemDecoration
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public DividerItemDecoration(Context context, int orientation)
        {
            // The context is unused: the drawable stays null until set, where the library loads
            // the theme's listDivider, and the orientation is not checked, where the library
            // throws for a value other than Horizontal or Vertical.
            Orientation = orientation;
        }

        public int Orientation { get; set; }
        Android.Graphics.Drawables.Drawable drawable;

        public Android.Graphics.Drawables.Drawable Drawable
        {
            get => drawable;
            set => drawable = value ?? throw new Java.Lang.IllegalArgumentException("Drawable cannot be null.");
        }

        public void SetDrawable(Android.Graphics.Drawables.Drawable value) => Drawable = value;

        /// <summary>
        /// Only offsets are given here; OnDraw is not overridden, so no divider is drawn.
        /// </summary>
        public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
        {
            if (Drawable == null)
            {
                outRect.Set(0, 0, 0, 0);
            }
            else if (Orientation == Vertical)
            {
                outRect.Set(0, 0, 0, Drawable.IntrinsicHeight);
            }
            else
            {
                outRect.Set(0, 0, Drawable.IntrinsicWidth, 0);
            }
        }
    }
}
