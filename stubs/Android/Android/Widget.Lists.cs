// Stand-in for Android: adapters and list views (a list view holds one child view per adapter item).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Database;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Database
{
    public abstract class DataSetObserver : Java.Lang.Object
    {
        public virtual void OnChanged() { }
        public virtual void OnInvalidated() { }
    }
}

namespace Android.Widget
{
    public interface IAdapter : IJavaObject
    {
        int Count { get; }
        bool HasStableIds { get; }
        bool IsEmpty { get; }
        int ViewTypeCount { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        int GetItemViewType(int position);
        View GetView(int position, View convertView, ViewGroup parent);
        void RegisterDataSetObserver(DataSetObserver observer);
        void UnregisterDataSetObserver(DataSetObserver observer);
    }

    public interface IListAdapter : IAdapter
    {
        bool AreAllItemsEnabled();
        bool IsEnabled(int position);
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        readonly List<DataSetObserver> observers = new List<DataSetObserver>();
        protected BaseAdapter() { }
        protected BaseAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public abstract int Count { get; }
        public virtual bool HasStableIds => false;
        public virtual bool IsEmpty => Count == 0;
        public virtual int ViewTypeCount => 1;
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public virtual int GetItemViewType(int position) => 0;
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual bool AreAllItemsEnabled() => true;
        public virtual bool IsEnabled(int position) => true;
        /// <summary>
        /// Accepts a null or an already registered observer, and a duplicate is then notified
        /// twice; Android's registration throws IllegalArgumentException for null and
        /// IllegalStateException for an observer already registered.
        /// </summary>
        public virtual void RegisterDataSetObserver(DataSetObserver observer) { lock (observers) observers.Add(observer); }
        /// <summary>
        /// Removing an observer that is not registered does nothing here, where Android's throws
        /// IllegalStateException.
        /// </summary>
        public virtual void UnregisterDataSetObserver(DataSetObserver observer) { lock (observers) observers.Remove(observer); }
        DataSetObserver[] Observers { get { lock (observers) return observers.ToArray(); } }
        /// <summary>
        /// Observers are notified in the order they registered; Android's DataSetObservable goes
        /// from the last registered to the first.
        /// </summary>
        public virtual void NotifyDataSetChanged() { foreach (var o in Observers) o.OnChanged(); }
        public virtual void NotifyDataSetInvalidated() { foreach (var o in Observers) o.OnInvalidated(); }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        protected BaseAdapter() { }
        protected BaseAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public abstract T this[int position] { get; }
        public override Java.Lang.Object GetItem(int position) => this[position] as Java.Lang.Object;
    }

    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AdapterView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected AdapterView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public const int InvalidPosition = -1;
        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemLongClickEventArgs> ItemLongClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;
        public int SelectedItemPosition { get; private set; } = InvalidPosition;
        /// <summary>
        /// Always 0, even after a scroll, because every item has a child view here; Android's list
        /// makes views only for the rows on screen, and this value follows the scroll.
        /// </summary>
        public virtual int FirstVisiblePosition => 0;
        public virtual int LastVisiblePosition => ChildCount - 1;
        public View EmptyView { get; set; }

        public bool PerformItemClick(View view, int position, long id)
        {
            if (ItemClick == null) return false;
            ItemClick(this, new ItemClickEventArgs(this, view, position, id));
            return true;
        }
        public bool PerformItemLongClick(View view, int position, long id)
        {
            if (ItemLongClick == null) return false;
            var args = new ItemLongClickEventArgs(true, this, view, position, id);
            ItemLongClick(this, args);
            return args.Handled;
        }
        public void SetSelection(int position)
        {
            SelectedItemPosition = position;
            // The id given to ItemSelected is the position itself, where Android passes the
            // adapter's item id.
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, GetChildAt(position), position, position));
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
        public class ItemLongClickEventArgs : EventArgs
        {
            public ItemLongClickEventArgs(bool handled, AdapterView parent, View view, int position, long id) { Handled = handled; Parent = parent; View = view; Position = position; Id = id; }
            public bool Handled { get; set; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
    }

    public enum ScrollState { Idle = 0, TouchScroll = 1, Fling = 2 }
    public enum ChoiceMode { None = 0, Single = 1, Multiple = 2 }

    public abstract class AbsListView : AdapterView
    {
        public interface IOnScrollListener : IJavaObject
        {
            void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount);
            void OnScrollStateChanged(AbsListView view, [GeneratedEnum] ScrollState scrollState);
        }

        sealed class Observer : DataSetObserver
        {
            readonly AbsListView list;
            public Observer(AbsListView list) { this.list = list; }
            public override void OnChanged() => list.Populate();
            public override void OnInvalidated() => list.Populate();
        }

        IListAdapter adapter;
        readonly List<(View Row, int Type)> rows = new List<(View Row, int Type)>();
        Observer observer;
        IOnScrollListener scrollListener;
        internal int scrollY;
        View pressedRow;

        protected AbsListView(Context context) : base(context) { }
        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AbsListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected AbsListView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public virtual IListAdapter Adapter
        {
            get => adapter;
            set
            {
                if (adapter != null && observer != null) adapter.UnregisterDataSetObserver(observer);
                adapter = value;
                rows.Clear();
                if (adapter != null) adapter.RegisterDataSetObserver(observer ??= new Observer(this));
                Populate();
            }
        }

        /// <summary>One child view per item, made by the adapter. As Android's recycle bin, an item is handed to reuse only an
        /// unused old row made for its view type (none for a type below 0, which is not recycled).</summary>
        void Populate()
        {
            var old = new List<(View Row, int Type)>(rows);
            rows.Clear();
            RemoveAllViews();
            if (adapter == null) return;
            for (int i = 0; i < adapter.Count; i++)
            {
                int type = adapter.GetItemViewType(i), reuse = type < 0 ? -1 : old.FindIndex(o => o.Type == type);
                var child = adapter.GetView(i, reuse < 0 ? null : old[reuse].Row, this);
                if (reuse >= 0) old.RemoveAt(reuse);
                if (child == null) continue;
                if (child.Parent is ViewGroup p) p.RemoveView(child);
                AddView(child);
                rows.Add((child, type));
            }
            scrollListener?.OnScroll(this, 0, ChildCount, adapter.Count);
        }

        /// <summary>A row given no parameters is as wide as the list and as high as its content.</summary>
        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

        public void SetOnScrollListener(IOnScrollListener l) => scrollListener = l;
        public event EventHandler<ScrollEventArgs> Scroll;
        public event EventHandler<ScrollStateChangedEventArgs> ScrollStateChanged;
        public bool CanScrollList(int direction) => direction > 0 ? scrollY < ContentHeight - Height : scrollY > 0;
        int ContentHeight { get { int h = 0; for (int i = 0; i < ChildCount; i++) h += GetChildAt(i).MeasuredHeight; return h; } }
        internal int MaxScroll => Math.Max(0, ContentHeight - Height);
        /// <summary>
        /// Moves at once and ignores duration; Android's animates the scroll over that time.
        /// </summary>
        public void SmoothScrollBy(int distance, int duration) => ScrollListBy(distance);
        public void ScrollListBy(int y)
        {
            scrollY = Math.Max(0, Math.Min(MaxScroll, scrollY + y));
            RequestLayout();
            scrollListener?.OnScrollStateChanged(this, ScrollState.Fling);
            scrollListener?.OnScroll(this, FirstVisiblePosition, ChildCount, adapter?.Count ?? 0);
            Scroll?.Invoke(this, new ScrollEventArgs(this, FirstVisiblePosition, ChildCount, adapter?.Count ?? 0));
            scrollListener?.OnScrollStateChanged(this, ScrollState.Idle);
            ScrollStateChanged?.Invoke(this, new ScrollStateChangedEventArgs(this, ScrollState.Idle));
        }
        /// <summary>
        /// Does nothing here; Android's scrolls the list until that position is shown.
        /// </summary>
        public void SmoothScrollToPosition(int position) { }

        readonly VerticalDrag drag = new VerticalDrag();

        /// <summary>A move past the touch slop along the list starts a drag, which the list takes from the row that had the down.</summary>
        public override bool OnInterceptTouchEvent(MotionEvent e) => drag.Intercepts(this, e) && Enabled;
        public override bool ShouldDelayChildPressedState() => true;

        /// <summary>A tap on a row that takes no touch itself raises ItemClick for it (the row shows pressed meanwhile); past the
        /// touch slop the rows follow the finger instead, and none is pressed or clicked. A disabled list takes the touch and does nothing.</summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            if (!Enabled) return Clickable || LongClickable;
            if (drag.Follow(this, e) is int dy)
            {
                if (pressedRow != null) pressedRow.Pressed = false;
                pressedRow = null;
                ScrollListBy(dy);
            }
            else if (e.Action == MotionEventActions.Down)
            {
                pressedRow = null;
                for (int i = 0; i < ChildCount && pressedRow == null; i++)
                {
                    var row = GetChildAt(i);
                    if (row.Visibility == ViewStates.Visible && e.GetY() >= row.Top && e.GetY() < row.Bottom) pressedRow = row;
                }
                if (pressedRow != null) pressedRow.Pressed = true;
            }
            else if (e.Action == MotionEventActions.Up || e.Action == MotionEventActions.Cancel)
            {
                var row = pressedRow;
                pressedRow = null;
                if (row == null) return true;
                row.Pressed = false;
                var position = IndexOfChild(row);
                if (e.Action == MotionEventActions.Up && (adapter == null || position >= adapter.Count || adapter.IsEnabled(position)))
                    PerformItemClick(row, position, adapter != null && position < adapter.Count ? adapter.GetItemId(position) : position);
            }
            return true;
        }
        /// <summary>
        /// These settings are only stored and change neither drawing nor touch here; in Android the
        /// choice mode tracks checked items, and the selector and fast scroller are drawn.
        /// </summary>
        public ChoiceMode ChoiceMode { get; set; }
        public Drawable Selector { get; set; }
        public void SetSelector(int resID) => Selector = Drawable.FromResource(resID);
        public Android.Graphics.Color CacheColorHint { get; set; }
        public bool FastScrollEnabled { get; set; }
        public bool SmoothScrollbarEnabled { get; set; } = true;

        public class ScrollEventArgs : EventArgs
        {
            public ScrollEventArgs(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount) { View = view; FirstVisibleItem = firstVisibleItem; VisibleItemCount = visibleItemCount; TotalItemCount = totalItemCount; }
            public AbsListView View { get; }
            public int FirstVisibleItem { get; }
            public int VisibleItemCount { get; }
            public int TotalItemCount { get; }
        }
        public class ScrollStateChangedEventArgs : EventArgs
        {
            public ScrollStateChangedEventArgs(AbsListView view, ScrollState scrollState) { View = view; ScrollState = scrollState; }
            public AbsListView View { get; }
            public ScrollState ScrollState { get; }
        }
    }

    public class ListView : AbsListView
    {
        public ListView(Context context) : base(context) { }
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected ListView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        /// <summary>
        /// Only stored here: it is not drawn and leaves DividerHeight as it is, while Android's
        /// setter also sets the divider height from the drawable's intrinsic height.
        /// </summary>
        public Drawable Divider { get; set; }
        public int DividerHeight { get; set; }
        public bool ItemsCanFocus { get; set; }
        public Drawable OverscrollFooter { get; set; }
        /// <summary>
        /// Adds the view as the first child, which the next Populate removes along with the rows;
        /// Android's keeps headers and footers by wrapping the adapter, so they count as positions.
        /// </summary>
        public void AddHeaderView(View v) => AddView(v, 0);
        public void AddFooterView(View v) => AddView(v);

        /// <summary>The rows as wide as the list gives them and as high as their content (measured with no height limit unless
        /// theirs is exact), with the dividers between them; a list wrapping its rows is as high as they are, as far as it may be.</summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int width = 0, height = PaddingTop + PaddingBottom, rows = 0;
            for (int i = 0; i < ChildCount; i++)
            {
                var row = GetChildAt(i);
                if (row.Visibility == ViewStates.Gone) continue;
                var lp = row.LayoutParameters ?? GenerateDefaultLayoutParams();
                row.Measure(GetChildMeasureSpec(widthMeasureSpec, PaddingLeft + PaddingRight, lp.Width),
                    lp.Height > 0 ? MeasureSpec.MakeMeasureSpec(lp.Height, MeasureSpecMode.Exactly) : MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
                width = Math.Max(width, row.MeasuredWidth);
                height += row.MeasuredHeight + (rows++ > 0 ? DividerHeight : 0);
            }
            SetMeasuredDimension(MeasureSpec.GetMode(widthMeasureSpec) == MeasureSpecMode.Unspecified ? width + PaddingLeft + PaddingRight : MeasureSpec.GetSize(widthMeasureSpec),
                ResolveSize(height, heightMeasureSpec));
        }

        /// <summary>The rows one under the other, from the list's scroll position (no further than its last row, as after fewer items).</summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            scrollY = Math.Min(scrollY, MaxScroll);
            int y = PaddingTop - scrollY;
            for (int i = 0; i < ChildCount; i++)
            {
                var row = GetChildAt(i);
                if (row.Visibility == ViewStates.Gone) continue;
                row.Layout(PaddingLeft, y, PaddingLeft + row.MeasuredWidth, y + row.MeasuredHeight);
                y += row.MeasuredHeight + DividerHeight;
            }
        }
    }
}
