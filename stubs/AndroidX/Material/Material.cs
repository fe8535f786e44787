// Stand-in for Google Material Components (Google.Android.Material.*): Snackbar and the Material widgets, which keep what is set on them.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Google.Android.Material.Snackbar
{
    /// <summary>A bar shown at the bottom of a view for a while, then dismissed.</summary>
    [Register("com/google/android/material/snackbar/BaseTransientBottomBar")]
    public abstract class BaseTransientBottomBar : Java.Lang.Object
    {
        public const int LengthIndefinite = -2;
        public const int LengthShort = -1;
        public const int LengthLong = 0;
        const int ShortMillis = 1500;
        const int LongMillis = 2750;

        readonly ViewGroup targetParent;
        readonly List<BaseCallback> callbacks = new List<BaseCallback>();
        int showToken;

        protected BaseTransientBottomBar(ViewGroup parent, View content)
        {
            targetParent = parent;
            Context = parent.Context;
            View = content;
        }

        public Context Context { get; }
        public View View { get; }
        public virtual int Duration { get; set; } = LengthShort;
        public bool IsShown { get; private set; }

        public BaseTransientBottomBar AddCallback(BaseCallback callback)
        {
            if (callback != null)
            {
                callbacks.Add(callback);
            }
            return this;
        }

        /// <summary>Adds the bar to its parent; it is dismissed when its duration has passed (an indefinite one stays).</summary>
        public virtual void Show()
        {
            // Bars are not queued here, so two bars can be shown at once and
            // DismissEventConsecutive is never sent. The library's SnackbarManager shows one bar
            // at a time and dismisses the current one with the consecutive event when another is
            // shown.
            if (!IsShown)
            {
                if (View.Parent == null)
                {
                    targetParent.AddView(View);
                }
                IsShown = true;
                foreach (var callback in callbacks.ToList())
                {
                    callback.OnShown(this);
                }
            }
            var token = ++showToken;
            var millis = Duration == LengthIndefinite ? -1 : Duration == LengthShort ? ShortMillis : Duration == LengthLong ? LongMillis : Duration;
            if (millis >= 0)
            {
                new Handler(Looper.MainLooper).PostDelayed(() =>
                {
                    if (token == showToken)
                    {
                        DispatchDismiss(BaseCallback.DismissEventTimeout);
                    }
                }, millis);
            }
        }

        public virtual void Dismiss() => DispatchDismiss(BaseCallback.DismissEventManual);

        protected void DispatchDismiss(int dismissEvent)
        {
            if (!IsShown)
            {
                return;
            }
            IsShown = false;
            showToken++;
            (View.Parent as ViewGroup)?.RemoveView(View);
            foreach (var callback in callbacks.ToList())
            {
                callback.OnDismissed(this, dismissEvent);
            }
        }

        [Register("com/google/android/material/snackbar/BaseTransientBottomBar$BaseCallback")]
        public abstract class BaseCallback : Java.Lang.Object
        {
            public const int DismissEventSwipe = 0;
            public const int DismissEventAction = 1;
            public const int DismissEventTimeout = 2;
            public const int DismissEventManual = 3;
            public const int DismissEventConsecutive = 4;

            public virtual void OnShown(Java.Lang.Object transientBottomBar) { }
            public virtual void OnDismissed(Java.Lang.Object transientBottomBar, int e) { }
        }
    }

    [Register("com/google/android/material/snackbar/Snackbar")]
    public class Snackbar : BaseTransientBottomBar
    {
        Snackbar(ViewGroup parent, SnackbarLayout layout) : base(parent, layout)
        {
        }

        /// <summary>Makes a bar for the nearest CoordinatorLayout or content frame above the view.</summary>
        public static Snackbar Make(View view, string text, int duration)
        {
            var parent = FindSuitableParent(view) ?? throw new Java.Lang.IllegalArgumentException("No suitable parent found from the given view. Please provide a valid view.");
            var context = parent.Context;
            var layout = new SnackbarLayout(context);
            // The bar holds only this text view, and this Snackbar has no SetAction or SetText.
            // The library inflates a content layout that holds the message and an action button.
            var message = new global::Android.Widget.TextView(context) { Id = global::AndroidX.LibraryIds.Find("snackbar_text"), Text = text };
            layout.AddView(message);
            layout.LayoutParameters = parent is AndroidX.CoordinatorLayout.Widget.CoordinatorLayout
                ? new AndroidX.CoordinatorLayout.Widget.CoordinatorLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent)
                : new global::Android.Widget.FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            return new Snackbar(parent, layout) { Duration = duration };
        }

        static ViewGroup FindSuitableParent(View view)
        {
            ViewGroup fallback = null;
            var current = view;
            while (current != null)
            {
                if (current is AndroidX.CoordinatorLayout.Widget.CoordinatorLayout coordinator)
                {
                    return coordinator;
                }
                if (current is global::Android.Widget.FrameLayout frame)
                {
                    if (frame.Id == global::Android.Resource.Id.Content)
                    {
                        return frame;
                    }
                    fallback = frame;
                }
                current = current.Parent as View;
            }
            // The library returns the fallback alone, so Make throws when no CoordinatorLayout or
            // FrameLayout is above the view. This stub instead uses the view itself if it is a
            // ViewGroup, or else its parent, so Make throws only when neither is a ViewGroup.
            return fallback ?? view as ViewGroup ?? view?.Parent as ViewGroup;
        }

        [Register("com/google/android/material/snackbar/Snackbar$SnackbarLayout")]
        public class SnackbarLayout : global::Android.Widget.FrameLayout
        {
            public SnackbarLayout(Context context) : base(context) { }
            public SnackbarLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        }
    }
}

namespace Google.Android.Material.FloatingActionButton
{
    [Register("com/google/android/material/floatingactionbutton/FloatingActionButton")]
    public class FloatingActionButton : global::Android.Widget.ImageButton
    {
        public FloatingActionButton(Context context) : base(context) { }
        public FloatingActionButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected FloatingActionButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace Google.Android.Material.Button
{
    [Register("com/google/android/material/button/MaterialButton")]
    public class MaterialButton : global::Android.Widget.Button
    {
        public MaterialButton(Context context) : base(context) { }
        public MaterialButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected MaterialButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace Google.Android.Material.Chip
{
    [Register("com/google/android/material/chip/Chip")]
    public class Chip : global::Android.Widget.CheckBox
    {
        public Chip(Context context) : base(context) { }
        public Chip(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected Chip(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    /// <summary>
    /// This ChipGroup is a LinearLayout, so its chips stay in one row or column and no checked chip
    /// is tracked. The library's ChipGroup wraps chips onto new rows and handles single or multiple
    /// selection.
    /// </summary>
    [Register("com/google/android/material/chip/ChipGroup")]
    public class ChipGroup : global::Android.Widget.LinearLayout
    {
        public ChipGroup(Context context) : base(context) { }
        public ChipGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected ChipGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace Google.Android.Material.Navigation
{
    [Register("com/google/android/material/navigation/NavigationView")]
    public class NavigationView : global::Android.Widget.FrameLayout
    {
        public NavigationView(Context context) : base(context) { }
        public NavigationView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected NavigationView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace Google.Android.Material.BottomSheet
{
    [Register("com/google/android/material/bottomsheet/BottomSheetBehavior")]
    public class BottomSheetBehavior : AndroidX.CoordinatorLayout.Widget.CoordinatorLayout.Behavior
    {
        public BottomSheetBehavior() { }
        public BottomSheetBehavior(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace Google.Android.Material.AppBar
{
    [Register("com/google/android/material/appbar/AppBarLayout")]
    public class AppBarLayout : global::Android.Widget.LinearLayout
    {
        public AppBarLayout(Context context) : base(context) { }
        public AppBarLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AppBarLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace Google.Android.Material.CircularProgressIndicator
{
    // The binding names this namespace after the class; the class itself lives in Google.Android.Material.ProgressIndicator.
    [Register("com/google/android/material/progressindicator/CircularProgressIndicatorSpec")]
    public class CircularProgressIndicatorSpec : Java.Lang.Object
    {
    }
}

namespace Google.Android.Material.ProgressIndicator
{
    [Register("com/google/android/material/progressindicator/CircularProgressIndicator")]
    public class CircularProgressIndicator : global::Android.Widget.ProgressBar
    {
        public CircularProgressIndicator(Context context) : base(context) { }
        public CircularProgressIndicator(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected CircularProgressIndicator(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace Google.Android.Material.Slider
{
    /// <summary>
    /// This Slider is a bare View with no value, range or change listener. The library's Slider
    /// keeps a value between ValueFrom and ValueTo and reports each change.
    /// </summary>
    [Register("com/google/android/material/slider/Slider")]
    public class Slider : View
    {
        public Slider(Context context) : base(context) { }
        public Slider(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected Slider(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace Google.Android.Material.Badge
{
    [Register("com/google/android/material/badge/BadgeDrawable")]
    public class BadgeDrawable : Drawable
    {
    }
}

namespace Google.Android.Material.TextField
{
    [Register("com/google/android/material/textfield/TextInputLayout")]
    public class TextInputLayout : global::Android.Widget.LinearLayout
    {
        public TextInputLayout(Context context) : base(context) { }
        public TextInputLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected TextInputLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    [Register("com/google/android/material/textfield/TextInputEditText")]
    public class TextInputEditText : global::Android.Widget.EditText
    {
        public TextInputEditText(Context context) : base(context) { }
        public TextInputEditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected TextInputEditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace Google.Android.Material.TextView
{
    [Register("com/google/android/material/textview/MaterialTextView")]
    public class MaterialTextView : global::Android.Widget.TextView
    {
        public MaterialTextView(Context context) : base(context) { }
        public MaterialTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected MaterialTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace Google.Android.Material.Card
{
    [Register("com/google/android/material/card/MaterialCardView")]
    public class MaterialCardView : AndroidX.CardView.Widget.CardView
    {
        public MaterialCardView(Context context) : base(context) { }
        public MaterialCardView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected MaterialCardView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace Google.Android.Material.Switch
{
    /// <summary>
    /// This class derives from the platform Switch. The library's SwitchMaterial derives from
    /// AndroidX SwitchCompat, so a cast to SwitchCompat fails here.
    /// </summary>
    [Register("com/google/android/material/switchmaterial/SwitchMaterial")]
    public class SwitchMaterial : global::Android.Widget.Switch
    {
        public SwitchMaterial(Context context) : base(context) { }
        public SwitchMaterial(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected SwitchMaterial(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}
