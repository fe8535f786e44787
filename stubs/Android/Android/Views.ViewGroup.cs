// Stand-in for Android: Android.Views.ViewGroup (children, layout params).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public interface IViewManager : IJavaObject
    {
        void AddView(View view, ViewGroup.LayoutParams @params);
        void RemoveView(View view);
        void UpdateViewLayout(View view, ViewGroup.LayoutParams @params);
    }

    public abstract class ViewGroup : View, IViewParent, IViewManager
    {
        readonly List<View> children = new List<View>();

        protected ViewGroup(Context context) : base(context) { }
        protected ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        IViewParent IViewParent.Parent => Parent;
        /// <summary>Kept until the gesture ends (or the next down) and passed on to its parent; meanwhile this view does not intercept.</summary>
        public virtual void RequestDisallowInterceptTouchEvent(bool disallowIntercept)
        {
            this.disallowIntercept = disallowIntercept;
            Parent?.RequestDisallowInterceptTouchEvent(disallowIntercept);
        }
        bool disallowIntercept;

        public int ChildCount => children.Count;
        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;
        public int IndexOfChild(View child) => children.IndexOf(child);
        public FocusSearchDirection DescendantFocusability { get; set; }
        public bool ClipChildren { get; set; } = true;
        public bool TransitionGroup { get; set; }
        /// <summary>
        /// Android's version turns the drawing cache on or off for each child, but this stub
        /// ignores the argument and does nothing.
        /// </summary>
        public void SetChildrenDrawingCacheEnabled(bool enabled) { }
        public bool ClipToPadding { get; set; } = true;
        public void SetClipChildren(bool clipChildren) => ClipChildren = clipChildren;
        public void SetClipToPadding(bool clipToPadding) => ClipToPadding = clipToPadding;
        public Android.Animation.LayoutTransition LayoutTransition { get; set; }

        public virtual void AddView(View child) => AddView(child, -1);
        public virtual void AddView(View child, int index) => AddView(child, index, child.LayoutParameters ?? GenerateDefaultLayoutParams());
        /// <summary>
        /// The layout params are always a plain LayoutParams here. Android starts from
        /// GenerateDefaultLayoutParams(), so a subclass's own params type (with margins, for
        /// example) is kept there but lost here.
        /// </summary>
        public virtual void AddView(View child, int width, int height) => AddView(child, -1, new LayoutParams(width, height));
        public virtual void AddView(View child, LayoutParams @params) => AddView(child, -1, @params);
        /// <summary>
        /// An index past the end appends the child here, where Android throws
        /// IndexOutOfBoundsException. The params are also stored exactly as given: Android replaces
        /// params that fail CheckLayoutParams with GenerateLayoutParams(params), and this stub does
        /// not.
        /// </summary>
        public virtual void AddView(View child, int index, LayoutParams @params)
        {
            if (child.Parent != null) throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            child.LayoutParameters = @params;
            child.Parent = this;
            if (index < 0 || index > children.Count) children.Add(child); else children.Insert(index, child);
            OnViewAdded(child);
            ChildViewAdded?.Invoke(this, new ChildViewAddedEventArgs(this, child));
            if (IsAttachedToWindow) child.DispatchAttached(true);
            RequestLayout();
        }
        /// <summary>
        /// This adds through AddView, so it still requests a layout, unlike Android, whose
        /// in-layout add skips that request.
        /// </summary>
        protected bool AddViewInLayout(View child, int index, LayoutParams @params) { AddView(child, index, @params); return true; }
        public virtual void RemoveView(View view)
        {
            if (!children.Remove(view)) return;
            Detach(view);
            RequestLayout();
        }
        public virtual void RemoveViewAt(int index) { var v = children[index]; children.RemoveAt(index); Detach(v); RequestLayout(); }
        /// <summary>
        /// This also requests a layout, unlike Android's in-layout removal.
        /// </summary>
        public void RemoveViewInLayout(View view) => RemoveView(view);
        public virtual void RemoveAllViews() { foreach (var v in children.ToArray()) RemoveView(v); }
        public void RemoveAllViewsInLayout() => RemoveAllViews();
        public void RemoveViews(int start, int count) { for (int i = 0; i < count; i++) RemoveViewAt(start); }
        void Detach(View view)
        {
            view.Parent = null;
            if (view.IsAttachedToWindow) view.DispatchAttached(false);
            OnViewRemoved(view);
            ChildViewRemoved?.Invoke(this, new ChildViewRemovedEventArgs(this, view));
        }
        /// <summary>
        /// Unlike Android, this stub does not check the params. Android throws
        /// IllegalArgumentException when CheckLayoutParams fails.
        /// </summary>
        public void UpdateViewLayout(View view, LayoutParams @params) => view.LayoutParameters = @params;
        public virtual void OnViewAdded(View child) { }
        public virtual void OnViewRemoved(View child) { }
        public event EventHandler<ChildViewAddedEventArgs> ChildViewAdded;
        public event EventHandler<ChildViewRemovedEventArgs> ChildViewRemoved;

        internal override void DispatchAttached(bool attached)
        {
            base.DispatchAttached(attached);
            foreach (var c in children.ToArray()) c.DispatchAttached(attached);
        }

        internal override View FindViewTraversal(int id)
        {
            if (id == Id && id != NoId) return this;
            foreach (var c in children)
            {
                var v = c.FindViewTraversal(id);
                if (v != null) return v;
            }
            return null;
        }
        internal override View FindViewWithTagTraversal(Java.Lang.Object tag)
        {
            var self = base.FindViewWithTagTraversal(tag);
            if (self != null) return self;
            foreach (var c in children)
            {
                var v = c.FindViewWithTagTraversal(tag);
                if (v != null) return v;
            }
            return null;
        }

        /// <summary>Children measured against this view's size and their layout params; this view wraps them unless its size is exact.</summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int w = 0, h = 0;
            foreach (var c in children)
            {
                if (c.Visibility == ViewStates.Gone) continue;
                MeasureChildWithMargins(c, widthMeasureSpec, 0, heightMeasureSpec, 0);
                var m = c.LayoutParameters as MarginLayoutParams;
                w = Math.Max(w, c.MeasuredWidth + (m?.LeftMargin ?? 0) + (m?.RightMargin ?? 0));
                h = Math.Max(h, c.MeasuredHeight + (m?.TopMargin ?? 0) + (m?.BottomMargin ?? 0));
            }
            SetMeasuredDimension(ResolveSize(Math.Max(w + PaddingLeft + PaddingRight, MinimumWidth), widthMeasureSpec), ResolveSize(Math.Max(h + PaddingTop + PaddingBottom, MinimumHeight), heightMeasureSpec));
        }
        /// <summary>
        /// A child whose params are not MarginLayoutParams is measured with zero margins, and one
        /// with no params gets the defaults. Android casts to MarginLayoutParams and throws
        /// ClassCastException when that cast fails.
        /// </summary>
        protected virtual void MeasureChildWithMargins(View child, int parentWidthMeasureSpec, int widthUsed, int parentHeightMeasureSpec, int heightUsed)
        {
            var lp = child.LayoutParameters ?? GenerateDefaultLayoutParams();
            var m = lp as MarginLayoutParams;
            child.Measure(
                GetChildMeasureSpec(parentWidthMeasureSpec, PaddingLeft + PaddingRight + (m?.LeftMargin ?? 0) + (m?.RightMargin ?? 0) + widthUsed, lp.Width),
                GetChildMeasureSpec(parentHeightMeasureSpec, PaddingTop + PaddingBottom + (m?.TopMargin ?? 0) + (m?.BottomMargin ?? 0) + heightUsed, lp.Height));
        }
        /// <summary>
        /// Android leaves OnLayout abstract on ViewGroup. This stub pins every child that is not
        /// Gone to the top-left corner, inside the padding and margins.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            foreach (var c in children)
            {
                if (c.Visibility == ViewStates.Gone) continue;
                var m = c.LayoutParameters as MarginLayoutParams;
                int x = PaddingLeft + (m?.LeftMargin ?? 0), y = PaddingTop + (m?.TopMargin ?? 0);
                c.Layout(x, y, x + c.MeasuredWidth, y + c.MeasuredHeight);
            }
        }
        internal void DispatchGlobalLayout()
        {
            ObserverIfAny?.DispatchOnGlobalLayout();
            foreach (var c in children.ToArray())
                if (c is ViewGroup g) g.DispatchGlobalLayout(); else c.ObserverIfAny?.DispatchOnGlobalLayout();
        }
        protected override void DispatchDraw(Canvas canvas) { foreach (var c in children) if (c.Visibility == ViewStates.Visible) c.Draw(canvas); }
        /// <summary>A down goes to the topmost child under it that takes it, in the child's coordinates; the rest of the gesture
        /// goes to that child (cancelled there once this view intercepts, unless a child asked it not to), or to this view when no child took the down.</summary>
        public override bool DispatchTouchEvent(MotionEvent e)
        {
            var action = e.ActionMasked;
            if (action == MotionEventActions.Down) { touchTarget = null; disallowIntercept = false; }
            bool intercepted = (action == MotionEventActions.Down || touchTarget != null) && !disallowIntercept && OnInterceptTouchEvent(e);
            if (action == MotionEventActions.Up || action == MotionEventActions.Cancel) disallowIntercept = false;
            if (action == MotionEventActions.Down && !intercepted)
                for (int i = children.Count - 1; i >= 0 && touchTarget == null; i--)
                {
                    var c = children[i];
                    float x = e.GetX() + ScrollX - c.TranslationX, y = e.GetY() + ScrollY - c.TranslationY;
                    if (c.Visibility == ViewStates.Visible && x >= c.Left && x < c.Right && y >= c.Top && y < c.Bottom && DispatchToChild(c, e)) touchTarget = c;
                }
            if (touchTarget == null) return base.DispatchTouchEvent(e);
            if (action == MotionEventActions.Down) return true;
            var target = touchTarget;
            if (intercepted || action == MotionEventActions.Up || action == MotionEventActions.Cancel) touchTarget = null;
            if (intercepted) e.Action = MotionEventActions.Cancel;
            var handled = DispatchToChild(target, e);
            if (intercepted) e.Action = action;
            return handled;
        }
        View touchTarget;
        bool DispatchToChild(View child, MotionEvent e)
        {
            float dx = ScrollX - child.Left - child.TranslationX, dy = ScrollY - child.Top - child.TranslationY;
            e.OffsetLocation(dx, dy);
            var handled = child.DispatchTouchEvent(e);
            e.OffsetLocation(-dx, -dy);
            return handled;
        }
        public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;
        /// <summary>Whether it may scroll, so a child's press waits to see if a touch is a scroll: here only its scrolling views (lists, scroll views) say so.</summary>
        public virtual bool ShouldDelayChildPressedState() => false;
        /// <summary>
        /// Android skips Gone children here and derives each child's spec from the padding and the
        /// child's params. This stub passes the parent's specs unchanged to every child.
        /// </summary>
        protected void MeasureChildren(int widthMeasureSpec, int heightMeasureSpec) { foreach (var c in children) c.Measure(widthMeasureSpec, heightMeasureSpec); }
        /// <summary>
        /// Android builds the child specs with GetChildMeasureSpec from the padding and params;
        /// this stub passes the parent's specs straight through.
        /// </summary>
        protected void MeasureChild(View child, int parentWidthMeasureSpec, int parentHeightMeasureSpec) => child.Measure(parentWidthMeasureSpec, parentHeightMeasureSpec);
        public static int GetChildMeasureSpec(int spec, int padding, int childDimension)
        {
            if (childDimension >= 0) return MeasureSpec.MakeMeasureSpec(childDimension, MeasureSpecMode.Exactly);
            var mode = MeasureSpec.GetMode(spec);
            var size = Math.Max(0, MeasureSpec.GetSize(spec) - padding);
            // The stub always gives size 0. Android passes the remaining size as a hint for apps
            // that target API 23 or later.
            if (mode == MeasureSpecMode.Unspecified) return MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
            return MeasureSpec.MakeMeasureSpec(size, childDimension == LayoutParams.MatchParent ? mode : MeasureSpecMode.AtMost);
        }

        protected virtual LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
        /// <summary>
        /// Android returns a plain LayoutParams here, not MarginLayoutParams.
        /// </summary>
        public virtual LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new MarginLayoutParams(Context, attrs);
        protected virtual LayoutParams GenerateLayoutParams(LayoutParams p) => p;
        protected virtual bool CheckLayoutParams(LayoutParams p) => p != null;

        public class ChildViewAddedEventArgs : EventArgs
        {
            public ChildViewAddedEventArgs(View parent, View child) { Parent = parent; Child = child; }
            public View Parent { get; }
            public View Child { get; }
        }
        public class ChildViewRemovedEventArgs : EventArgs
        {
            public ChildViewRemovedEventArgs(View parent, View child) { Parent = parent; Child = child; }
            public View Parent { get; }
            public View Child { get; }
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int FillParent = -1;
            public const int WrapContent = -2;
            public int Width;
            public int Height;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public LayoutParams(LayoutParams source) { Width = source.Width; Height = source.Height; }
            public LayoutParams(Context c, IAttributeSet attrs)
            {
                var m = (c?.Resources ?? Resources.Instance).DisplayMetrics;
                Width = Size(attrs?.GetAttributeValue(null, "layout_width"), m);
                Height = Size(attrs?.GetAttributeValue(null, "layout_height"), m);
            }
            /// <summary>
            /// A missing layout_width or layout_height becomes WrapContent here, where Android
            /// throws a RuntimeException asking for the attribute.
            /// </summary>
            internal static int Size(string v, DisplayMetrics m) => v switch
            {
                null => WrapContent,
                "match_parent" or "fill_parent" => MatchParent,
                "wrap_content" => WrapContent,
                _ => (int)ResourceTable.ParseDimension(v, m),
            };
        }

        public class MarginLayoutParams : LayoutParams
        {
            public int LeftMargin;
            public int TopMargin;
            public int RightMargin;
            public int BottomMargin;
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            public MarginLayoutParams(LayoutParams source) : base(source)
            {
                if (source is MarginLayoutParams m) { LeftMargin = m.LeftMargin; TopMargin = m.TopMargin; RightMargin = m.RightMargin; BottomMargin = m.BottomMargin; }
            }
            public MarginLayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
            {
                if (attrs == null) return;
                var m = (c?.Resources ?? Resources.Instance).DisplayMetrics;
                int D(string name) => (int)ResourceTable.ParseDimension(attrs.GetAttributeValue(null, name), m);
                var all = attrs.GetAttributeValue(null, "layout_margin");
                // In Android, layout_margin wins over the per-side margins. Here the per-side
                // attributes read below overwrite it.
                if (all != null) LeftMargin = TopMargin = RightMargin = BottomMargin = D("layout_margin");
                if (attrs.GetAttributeValue(null, "layout_marginLeft") != null) LeftMargin = D("layout_marginLeft");
                if (attrs.GetAttributeValue(null, "layout_marginStart") != null) LeftMargin = D("layout_marginStart");
                if (attrs.GetAttributeValue(null, "layout_marginRight") != null) RightMargin = D("layout_marginRight");
                if (attrs.GetAttributeValue(null, "layout_marginEnd") != null) RightMargin = D("layout_marginEnd");
                if (attrs.GetAttributeValue(null, "layout_marginTop") != null) TopMargin = D("layout_marginTop");
                if (attrs.GetAttributeValue(null, "layout_marginBottom") != null) BottomMargin = D("layout_marginBottom");
            }
            /// <summary>
            /// Start and end always map to left and right here, whereas Android resolves them
            /// against the layout direction.
            /// </summary>
            public int MarginStart { get => LeftMargin; set => LeftMargin = value; }
            public int MarginEnd { get => RightMargin; set => RightMargin = value; }
            public void SetMargins(int left, int top, int right, int bottom) { LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom; }
        }
    }
}
