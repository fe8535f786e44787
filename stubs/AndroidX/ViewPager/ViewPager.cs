// Stand-in for AndroidX: androidx.viewpager (ViewPager, PagerAdapter, FragmentPagerAdapter): pages made by the adapter around the current item.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.ViewPager.Widget
{
    [Register("androidx/viewpager/widget/ViewPager")]
    public class ViewPager : ViewGroup
    {
        public const int ScrollStateIdle = 0;
        public const int ScrollStateDragging = 1;
        public const int ScrollStateSettling = 2;
        const int DefaultOffscreenPages = 1;

        sealed class ItemInfo
        {
            public Java.Lang.Object Object;
            public int Position;
        }

        readonly List<ItemInfo> items = new List<ItemInfo>();
        readonly List<IOnPageChangeListener> pageChangeListeners = new List<IOnPageChangeListener>();
        PagerAdapter adapter;
        int currentItem;
        int offscreenPageLimit = DefaultOffscreenPages;
        IPageTransformer pageTransformer;
        int scrollState;
        float initialMotionX, lastMotionX, velocity;
        long lastMotionTime;
        bool isBeingDragged;
        int dragX;
        /// <summary>Until laid out the pager has no width and reports no page scroll; its first layout scrolls to the current item.</summary>
        bool firstLayout = true;

        public ViewPager(Context context) : base(context) { }
        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>Horizontal scroll: the current page's offset, one client width a page, plus a drag's.</summary>
        void ScrollToCurrent() => ScrollTo(currentItem * ClientWidth + dragX, 0);

        int ClientWidth => MeasuredWidth - PaddingLeft - PaddingRight;

        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams() : base(MatchParent, MatchParent) { }
            public LayoutParams(Context context, IAttributeSet attrs) : base(context, attrs) { }
            /// <summary>A decor view (a title strip) stays put instead of being a page.</summary>
            public bool IsDecor { get; set; }
        }

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams();
        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);
        public override void AddView(View child, int index, ViewGroup.LayoutParams @params) => base.AddView(child, index, @params as LayoutParams ?? new LayoutParams());
        protected ViewPager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public virtual PagerAdapter Adapter
        {
            get => adapter;
            set
            {
                var old = adapter;
                if (old != null)
                {
                    old.Detach(this);
                    old.StartUpdate(this);
                    foreach (var info in items)
                    {
                        old.DestroyItem(this, info.Position, info.Object);
                    }
                    old.FinishUpdate(this);
                    // Only the page records are cleared here and the child views stay, whereas
                    // Android's pager also removes every non-decor child view at this point.
                    items.Clear();
                }
                adapter = value;
                currentItem = 0;
                ScrollToCurrent();
                if (adapter != null)
                {
                    adapter.Attach(this);
                    // Before its first layout the pager makes its pages when it is measured, as Android's setAdapter asks for a layout.
                    if (firstLayout) RequestLayout(); else Populate();
                }
            }
        }

        public virtual int CurrentItem
        {
            get => currentItem;
            set => SetCurrentItem(value, true);
        }

        public virtual int OffscreenPageLimit
        {
            get => offscreenPageLimit;
            set
            {
                offscreenPageLimit = value < DefaultOffscreenPages ? DefaultOffscreenPages : value;
                Populate();
            }
        }

        /// <summary>
        /// Stored only: measure and layout never read it, unlike Android, which leaves this many
        /// pixels between pages.
        /// </summary>
        public virtual int PageMargin { get; set; }

        public event EventHandler<PageSelectedEventArgs> PageSelected;
        public event EventHandler<PageScrolledEventArgs> PageScrolled;
        public event EventHandler<PageScrollStateChangedEventArgs> PageScrollStateChanged;

        public virtual void AddOnPageChangeListener(IOnPageChangeListener listener) => pageChangeListeners.Add(listener);
        public virtual void RemoveOnPageChangeListener(IOnPageChangeListener listener) => pageChangeListeners.Remove(listener);
        public virtual void ClearOnPageChangeListeners() => pageChangeListeners.Clear();

        /// <summary>
        /// The drawing order flag here and the layer type in the overload below are ignored;
        /// Android reverses the child drawing order and sets that layer type on the pages.
        /// </summary>
        public virtual void SetPageTransformer(bool reverseDrawingOrder, IPageTransformer transformer)
        {
            pageTransformer = transformer;
            TransformPages();
        }

        public virtual void SetPageTransformer(bool reverseDrawingOrder, IPageTransformer transformer, int pageLayerType) =>
            SetPageTransformer(reverseDrawingOrder, transformer);

        public virtual void SetCurrentItem(int item) => SetCurrentItem(item, true);

        public virtual void SetCurrentItem(int item, bool smoothScroll)
        {
            if (adapter == null || adapter.Count <= 0)
            {
                return;
            }
            item = Math.Max(0, Math.Min(item, adapter.Count - 1));
            var changed = item != currentItem;
            // There is no animation: the pager jumps to the item, and Settling then Idle are
            // reported back to back, whereas Android scrolls smoothly and reports Idle when the
            // scroll ends.
            if (smoothScroll && changed)
            {
                SetScrollState(ScrollStateSettling);
            }
            currentItem = item;
            ScrollToCurrent();
            if (firstLayout) RequestLayout();
            else { Populate(); DispatchScrolled(item, 0f, 0); }
            if (changed)
            {
                DispatchSelected(item);
            }
            if (smoothScroll && changed)
            {
                SetScrollState(ScrollStateIdle);
            }
        }

        /// <summary>A horizontal move past the touch slop starts a drag, which the pager then takes.</summary>
        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            if (ev.ActionMasked == MotionEventActions.Down)
            {
                Press(ev);
            }
            else if (ev.ActionMasked == MotionEventActions.Move)
            {
                Drag(ev);
            }
            return isBeingDragged;
        }

        /// <summary>The pages follow the finger; on release they settle on the page most shown, or the next one the way of a fling.</summary>
        public override bool OnTouchEvent(MotionEvent ev)
        {
            if (adapter == null || adapter.Count == 0)
            {
                return false;
            }
            switch (ev.ActionMasked)
            {
                case MotionEventActions.Down:
                    Press(ev);
                    break;
                case MotionEventActions.Move:
                    Drag(ev);
                    break;
                case MotionEventActions.Up:
                case MotionEventActions.Cancel:
                    if (isBeingDragged)
                    {
                        var density = Resources.DisplayMetrics.Density;
                        var scroll = ScrollX / (float)ClientWidth;
                        var page = (int)Math.Floor(scroll);
                        var target = ev.ActionMasked == MotionEventActions.Cancel ? currentItem
                            : Math.Abs(ev.GetX() - initialMotionX) > 25 * density && Math.Abs(velocity) > 400 * density ? (velocity > 0 ? page : page + 1)
                            : page + (int)(scroll - page + (page >= currentItem ? 0.4f : 0.6f));
                        isBeingDragged = false;
                        dragX = 0;
                        SetScrollState(ScrollStateSettling);
                        SetCurrentItem(target, true);
                        SetScrollState(ScrollStateIdle);
                    }
                    break;
            }
            return true;
        }

        void Press(MotionEvent ev)
        {
            initialMotionX = lastMotionX = ev.GetX();
            lastMotionTime = ev.EventTime;
            isBeingDragged = false;
        }

        void Drag(MotionEvent ev)
        {
            var x = ev.GetX();
            var slop = ViewConfiguration.Get(Context).ScaledTouchSlop;
            // Only the horizontal distance counts here; Android's pager also needs the move to be
            // at least twice as wide as it is tall, and lets a child that can scroll that way take
            // it.
            if (!isBeingDragged && Math.Abs(x - initialMotionX) > slop)
            {
                isBeingDragged = true;
                lastMotionX = initialMotionX + (x > initialMotionX ? slop : -slop);
                SetScrollState(ScrollStateDragging);
            }
            if (!isBeingDragged || adapter == null)
            {
                return;
            }
            // Pixels per second from just the last two events; Android's pager uses a
            // VelocityTracker over recent events, so a fling can be judged differently here.
            velocity = ev.EventTime > lastMotionTime ? (x - lastMotionX) * 1000 / (ev.EventTime - lastMotionTime) : 0;
            var width = ClientWidth;
            dragX = Math.Max(-currentItem * width, Math.Min((adapter.Count - 1 - currentItem) * width, dragX + (int)(lastMotionX - x)));
            ScrollToCurrent();
            lastMotionX = x;
            lastMotionTime = ev.EventTime;
            var page = (int)Math.Floor(ScrollX / (float)width);
            DispatchScrolled(page, ScrollX / (float)width - page, ScrollX - page * width);
        }

        void SetScrollState(int newState)
        {
            if (scrollState == newState)
            {
                return;
            }
            scrollState = newState;
            foreach (var listener in pageChangeListeners.ToList())
            {
                listener.OnPageScrollStateChanged(newState);
            }
            PageScrollStateChanged?.Invoke(this, new PageScrollStateChangedEventArgs(newState));
        }

        void DispatchScrolled(int position, float offset, int offsetPixels) => OnPageScrolled(position, offset, offsetPixels);

        /// <summary>Tells the listeners where the pages are and transforms them.</summary>
        protected virtual void OnPageScrolled(int position, float offset, int offsetPixels)
        {
            foreach (var listener in pageChangeListeners.ToList())
            {
                listener.OnPageScrolled(position, offset, offsetPixels);
            }
            PageScrolled?.Invoke(this, new PageScrolledEventArgs(position, offset, offsetPixels));
            TransformPages();
        }

        void DispatchSelected(int position)
        {
            foreach (var listener in pageChangeListeners.ToList())
            {
                listener.OnPageSelected(position);
            }
            PageSelected?.Invoke(this, new PageSelectedEventArgs(position));
        }

        /// <summary>Makes the pages within the offscreen limit of the current item and drops the others.</summary>
        internal void Populate()
        {
            if (adapter == null)
            {
                return;
            }
            var count = adapter.Count;
            adapter.StartUpdate(this);
            var start = Math.Max(0, currentItem - offscreenPageLimit);
            var end = Math.Min(count - 1, currentItem + offscreenPageLimit);
            foreach (var info in items.Where(i => i.Position < start || i.Position > end).ToList())
            {
                items.Remove(info);
                adapter.DestroyItem(this, info.Position, info.Object);
            }
            for (var position = start; position <= end; position++)
            {
                if (items.All(i => i.Position != position))
                {
                    items.Add(new ItemInfo { Position = position, Object = adapter.InstantiateItem(this, position) });
                }
            }
            items.Sort((a, b) => a.Position.CompareTo(b.Position));
            var current = items.FirstOrDefault(i => i.Position == currentItem);
            if (current != null)
            {
                adapter.SetPrimaryItem(this, currentItem, current.Object);
            }
            adapter.FinishUpdate(this);
            TransformPages();
        }

        /// <summary>The adapter's data changed: pages it reports as gone are destroyed, moved ones renumbered.</summary>
        internal void DataSetChanged()
        {
            var count = adapter.Count;
            var newCurrent = currentItem;
            var updating = false;
            foreach (var info in items.ToList())
            {
                var newPosition = adapter.GetItemPosition(info.Object);
                if (newPosition == PagerAdapter.PositionUnchanged)
                {
                    continue;
                }
                if (!updating)
                {
                    adapter.StartUpdate(this);
                    updating = true;
                }
                if (newPosition == PagerAdapter.PositionNone)
                {
                    items.Remove(info);
                    adapter.DestroyItem(this, info.Position, info.Object);
                    if (currentItem == info.Position)
                    {
                        newCurrent = Math.Max(0, Math.Min(currentItem, count - 1));
                    }
                    continue;
                }
                if (info.Position == currentItem)
                {
                    newCurrent = newPosition;
                }
                info.Position = newPosition;
            }
            if (updating)
            {
                adapter.FinishUpdate(this);
            }
            foreach (var info in items.Where(i => i.Position >= count).ToList())
            {
                items.Remove(info);
                adapter.StartUpdate(this);
                adapter.DestroyItem(this, info.Position, info.Object);
                adapter.FinishUpdate(this);
            }
            var selectionChanged = newCurrent != currentItem;
            currentItem = count == 0 ? 0 : Math.Max(0, Math.Min(newCurrent, count - 1));
            ScrollToCurrent();
            Populate();
            RequestLayout();
            if (selectionChanged && count > 0)
            {
                DispatchSelected(currentItem);
            }
        }

        void TransformPages()
        {
            if (pageTransformer == null || adapter == null)
            {
                return;
            }
            for (var i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                var info = items.FirstOrDefault(it => adapter.IsViewFromObject(child, it.Object));
                if (info != null)
                {
                    // Passes the whole page offset from the current item, which stays fixed during
                    // a drag; Android passes the page's live left edge relative to the scroll, in
                    // page widths, so its transforms follow the finger.
                    pageTransformer.TransformPage(child, info.Position - currentItem);
                }
            }
        }

        /// <summary>Takes the size offered, makes the pages it needs and gives each page all of it, as Android's pager does.</summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            SetMeasuredDimension(GetDefaultSize(0, widthMeasureSpec), GetDefaultSize(0, heightMeasureSpec));
            Populate();
            int width = MeasuredWidth - PaddingLeft - PaddingRight, height = MeasuredHeight - PaddingTop - PaddingBottom;
            // Decor views are measured like pages here; Android measures them first and takes
            // their room out of the pages' size.
            for (var i = 0; i < ChildCount; i++)
                GetChildAt(i).Measure(MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Exactly));
        }

        /// <summary>Each page side by side at its position, one page width apart (the pager scrolls by <see cref="ScrollX"/>).</summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            var width = r - l - PaddingLeft - PaddingRight;
            for (var i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                var info = adapter == null ? null : items.FirstOrDefault(it => adapter.IsViewFromObject(child, it.Object));
                // Every page is one client width with no margin, and decor views or unmatched
                // children sit at position 0; Android sizes pages by the adapter's page width and
                // the margin, and places decor views by their gravity.
                var x = PaddingLeft + (info?.Position ?? 0) * width;
                child.Layout(x, PaddingTop, x + child.MeasuredWidth, PaddingTop + child.MeasuredHeight);
            }
            ScrollToCurrent();
            if (firstLayout) DispatchScrolled(currentItem, 0f, 0);
            firstLayout = false;
        }

        public interface IPageTransformer : IJavaObject
        {
            void TransformPage(View page, float position);
        }

        public interface IOnPageChangeListener : IJavaObject
        {
            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);
            void OnPageSelected(int position);
            void OnPageScrollStateChanged(int state);
        }

        public class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position) { Position = position; }
            public int Position { get; }
        }

        public class PageScrolledEventArgs : EventArgs
        {
            public PageScrolledEventArgs(int position, float positionOffset, int positionOffsetPixels)
            {
                Position = position;
                PositionOffset = positionOffset;
                PositionOffsetPixels = positionOffsetPixels;
            }

            public int Position { get; }
            public float PositionOffset { get; }
            public int PositionOffsetPixels { get; }
        }

        public class PageScrollStateChangedEventArgs : EventArgs
        {
            public PageScrollStateChangedEventArgs(int state) { State = state; }
            public int State { get; }
        }
    }

    /// <summary>Makes and destroys the pages of a ViewPager.</summary>
    [Register("androidx/viewpager/widget/PagerAdapter")]
    public abstract class PagerAdapter : Java.Lang.Object
    {
        public const int PositionUnchanged = -1;
        public const int PositionNone = -2;

        readonly List<ViewPager> pagers = new List<ViewPager>();

        protected PagerAdapter() { }
        protected PagerAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public abstract int Count { get; }
        public abstract bool IsViewFromObject(View view, Java.Lang.Object @object);

        /// <summary>
        /// Android throws UnsupportedOperationException here; this stub throws a plain
        /// RuntimeException, so a catch of the narrower type misses it.
        /// </summary>
        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) =>
            throw new Java.Lang.RuntimeException("Required method instantiateItem was not overridden");

        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object) =>
            throw new Java.Lang.RuntimeException("Required method destroyItem was not overridden");

        public virtual void StartUpdate(ViewGroup container) { }
        public virtual void FinishUpdate(ViewGroup container) { }
        public virtual void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object) { }
        public virtual int GetItemPosition(Java.Lang.Object @object) => PositionUnchanged;
        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;
        public virtual Android.OS.IParcelable SaveState() => null;
        public virtual void RestoreState(Android.OS.IParcelable state, Java.Lang.ClassLoader loader) { }

        public virtual void NotifyDataSetChanged()
        {
            foreach (var pager in pagers.ToList())
            {
                pager.DataSetChanged();
            }
        }

        internal void Attach(ViewPager pager)
        {
            if (!pagers.Contains(pager))
            {
                pagers.Add(pager);
            }
        }

        internal void Detach(ViewPager pager) => pagers.Remove(pager);
    }
}

namespace AndroidX.Fragment.App
{
    using AndroidX.ViewPager.Widget;

    /// <summary>Each page is a fragment, kept in the manager (detached when off screen) under a tag made of the pager id and item id.</summary>
    [Register("androidx/fragment/app/FragmentPagerAdapter")]
    public abstract class FragmentPagerAdapter : PagerAdapter
    {
        public const int BehaviorSetUserVisibleHint = 0;
        public const int BehaviorResumeOnlyCurrentFragment = 1;

        readonly FragmentManager fragmentManager;
        readonly int behavior;
        FragmentTransaction currentTransaction;
        Fragment currentPrimaryItem;

        protected FragmentPagerAdapter(FragmentManager fm) : this(fm, BehaviorSetUserVisibleHint) { }

        protected FragmentPagerAdapter(FragmentManager fm, int behavior)
        {
            fragmentManager = fm;
            this.behavior = behavior;
        }

        protected FragmentPagerAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public abstract Fragment GetItem(int position);
        public virtual long GetItemId(int position) => position;

        static string MakeFragmentName(int viewId, long id) => "android:switcher:" + viewId + ":" + id;

        public override void StartUpdate(ViewGroup container)
        {
            if (container.Id == View.NoId)
            {
                throw new Java.Lang.IllegalStateException("ViewPager with adapter " + this + " requires a view id");
            }
        }

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            currentTransaction ??= fragmentManager.BeginTransaction();
            var itemId = GetItemId(position);
            var name = MakeFragmentName(container.Id, itemId);
            var fragment = fragmentManager.FindFragmentByTag(name);
            if (fragment != null && fragment.IsDetached)
            {
                currentTransaction.Attach(fragment);
            }
            else if (fragment == null || !fragmentManager.IsAdded(fragment))
            {
                fragment = GetItem(position);
                // A tag the fragment already has is kept, so the lookup by name above will not
                // find it next time; AndroidX always adds the fragment under the name made here.
                currentTransaction.Add(container, fragment, fragment.Tag ?? name);
            }
            if (fragment != currentPrimaryItem)
            {
                fragment.SetMenuVisibility(false);
                // Under BehaviorResumeOnlyCurrentFragment nothing more is done here; AndroidX
                // instead caps such a fragment's lifecycle at STARTED.
                if (behavior == BehaviorSetUserVisibleHint)
                {
                    fragment.UserVisibleHint = false;
                }
            }
            return fragment;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            var fragment = (Fragment)@object;
            currentTransaction ??= fragmentManager.BeginTransaction();
            currentTransaction.Detach(fragment);
            if (fragment == currentPrimaryItem)
            {
                currentPrimaryItem = null;
            }
        }

        public override void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            var fragment = (Fragment)@object;
            if (fragment == currentPrimaryItem)
            {
                return;
            }
            // The visible hint is set whatever the behavior; AndroidX sets it only under
            // BehaviorSetUserVisibleHint, and otherwise caps the old fragment at STARTED and the
            // new one at RESUMED.
            if (currentPrimaryItem != null)
            {
                currentPrimaryItem.SetMenuVisibility(false);
                currentPrimaryItem.UserVisibleHint = false;
            }
            fragment.SetMenuVisibility(true);
            fragment.UserVisibleHint = true;
            currentPrimaryItem = fragment;
        }

        public override void FinishUpdate(ViewGroup container)
        {
            if (currentTransaction != null)
            {
                var transaction = currentTransaction;
                currentTransaction = null;
                transaction.CommitNowAllowingStateLoss();
            }
        }

        public override bool IsViewFromObject(View view, Java.Lang.Object @object) => ((Fragment)@object).View == view;
    }

    /// <summary>Like FragmentPagerAdapter, but pages that leave the offscreen range are removed instead of detached.</summary>
    [Register("androidx/fragment/app/FragmentStatePagerAdapter")]
    public abstract class FragmentStatePagerAdapter : PagerAdapter
    {
        readonly FragmentManager fragmentManager;
        readonly Dictionary<int, Fragment> fragments = new Dictionary<int, Fragment>();
        FragmentTransaction currentTransaction;
        Fragment currentPrimaryItem;

        protected FragmentStatePagerAdapter(FragmentManager fm) { fragmentManager = fm; }
        /// <summary>
        /// The behavior is ignored in this stub; AndroidX uses it as FragmentPagerAdapter does.
        /// </summary>
        protected FragmentStatePagerAdapter(FragmentManager fm, int behavior) { fragmentManager = fm; }
        protected FragmentStatePagerAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public abstract Fragment GetItem(int position);

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            if (fragments.TryGetValue(position, out var existing))
            {
                return existing;
            }
            currentTransaction ??= fragmentManager.BeginTransaction();
            var fragment = GetItem(position);
            fragment.SetMenuVisibility(false);
            fragments[position] = fragment;
            currentTransaction.Add(container, fragment, null);
            return fragment;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            var fragment = (Fragment)@object;
            currentTransaction ??= fragmentManager.BeginTransaction();
            // The fragment's state is simply dropped; AndroidX saves it with
            // SaveFragmentInstanceState, hands it to the fragment made again for this position,
            // and keeps it in SaveState.
            fragments.Remove(position);
            currentTransaction.Remove(fragment);
            if (fragment == currentPrimaryItem)
            {
                currentPrimaryItem = null;
            }
        }

        public override void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            var fragment = (Fragment)@object;
            if (fragment == currentPrimaryItem)
            {
                return;
            }
            // Only the menu visibility moves; AndroidX also sets the user visible hint or the
            // lifecycle cap, by behavior.
            currentPrimaryItem?.SetMenuVisibility(false);
            fragment.SetMenuVisibility(true);
            currentPrimaryItem = fragment;
        }

        public override void FinishUpdate(ViewGroup container)
        {
            if (currentTransaction != null)
            {
                var transaction = currentTransaction;
                currentTransaction = null;
                transaction.CommitNowAllowingStateLoss();
            }
        }

        public override bool IsViewFromObject(View view, Java.Lang.Object @object) => ((Fragment)@object).View == view;
    }
}
