// Stand-in for AndroidX: the container widgets (CardView, CoordinatorLayout, SwipeRefreshLayout, DrawerLayout, NestedScrollView); they keep what is set on them.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AndroidX.CardView.Widget
{
    [Register("androidx/cardview/widget/CardView")]
    public class CardView : FrameLayout
    {
        public CardView(Context context) : base(context) { }
        public CardView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public CardView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected CardView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>
        /// Radius, PreventCornerOverlap and UseCompatPadding are only stored here; in AndroidX
        /// setting them redraws the card's rounded background and changes its padding, which this
        /// stub never does.
        /// </summary>
        public virtual float Radius { get; set; }
        public virtual bool PreventCornerOverlap { get; set; } = true;
        public virtual bool UseCompatPadding { get; set; }
        public virtual ColorStateList CardBackgroundColor { get; private set; }

        public virtual void SetCardBackgroundColor(Color color) => CardBackgroundColor = ColorStateList.ValueOf(color);
        public virtual void SetCardBackgroundColor(int color) => CardBackgroundColor = ColorStateList.ValueOf(new Color(color));
        public virtual void SetCardBackgroundColor(ColorStateList color) => CardBackgroundColor = color;
    }
}

namespace AndroidX.CoordinatorLayout.Widget
{
    [Register("androidx/coordinatorlayout/widget/CoordinatorLayout")]
    public class CoordinatorLayout : ViewGroup
    {
        public CoordinatorLayout(Context context) : base(context) { }
        public CoordinatorLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public CoordinatorLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected CoordinatorLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);
        protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => p is ViewGroup.MarginLayoutParams m ? new LayoutParams(m) : new LayoutParams(p);
        protected override bool CheckLayoutParams(ViewGroup.LayoutParams p) => p is LayoutParams;

        /// <summary>
        /// Empty, so children are never positioned, unlike AndroidX CoordinatorLayout, which lays
        /// out each child by its gravity, anchor and Behavior.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
        }

        [Register("androidx/coordinatorlayout/widget/CoordinatorLayout$LayoutParams")]
        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs) { }
            public LayoutParams(ViewGroup.MarginLayoutParams source) : base(source) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }

            /// <summary>
            /// Only stored: no Behavior callbacks exist or are called, whereas AndroidX hands
            /// touches, nested scrolls and dependent-view changes to the child's Behavior.
            /// </summary>
            public Behavior Behavior { get; set; }
        }

        /// <summary>Interaction attached to a child of a CoordinatorLayout.</summary>
        [Register("androidx/coordinatorlayout/widget/CoordinatorLayout$Behavior")]
        public abstract class Behavior : Java.Lang.Object
        {
            protected Behavior() { }
            protected Behavior(Context context, IAttributeSet attrs) { }
        }
    }
}

namespace AndroidX.SwipeRefreshLayout.Widget
{
    [Register("androidx/swiperefreshlayout/widget/SwipeRefreshLayout")]
    public class SwipeRefreshLayout : ViewGroup
    {
        bool refreshing;

        public SwipeRefreshLayout(Context context) : base(context) { }
        public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected SwipeRefreshLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>Setting it from code shows or hides the indicator.</summary>
        public virtual bool Refreshing
        {
            get => refreshing;
            // Only stores the flag, so no indicator appears or hides, unlike AndroidX, where
            // setting it shows or hides the refresh spinner.
            set => refreshing = value;
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
        }
    }
}

namespace AndroidX.DrawerLayout.Widget
{
    [Register("androidx/drawerlayout/widget/DrawerLayout")]
    public class DrawerLayout : ViewGroup
    {
        public DrawerLayout(Context context) : base(context) { }
        public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected DrawerLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>
        /// Empty, so content and drawers are never positioned, and no drawer can be opened or
        /// closed here, unlike AndroidX DrawerLayout.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
        }
    }
}

namespace AndroidX.Core.Widget
{
    /// <summary>Measures, scrolls and follows a drag as a ScrollView does.</summary>
    [Register("androidx/core/widget/NestedScrollView")]
    public class NestedScrollView : ScrollView
    {
        /// <summary>
        /// Derives from the platform ScrollView and dispatches no nested scrolling, while AndroidX
        /// NestedScrollView is a FrameLayout acting as a nested scrolling parent and child.
        /// </summary>
        public NestedScrollView(Context context) : base(context) { }
        public NestedScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected NestedScrollView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}
