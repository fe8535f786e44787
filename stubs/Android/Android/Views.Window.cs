// Stand-in for Android: Android.Views window, menus and input events.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Widget;

namespace Android.Views
{
    [Flags]
    public enum WindowManagerFlags { None = 0, DimBehind = 2, NotFocusable = 8, NotTouchable = 16, KeepScreenOn = 128, LayoutNoLimits = 512, Fullscreen = 1024, ForceNotFullscreen = 2048, Secure = 8192, ShowWhenLocked = 524288, DismissKeyguard = 4194304, TurnScreenOn = 2097152, TranslucentStatus = 67108864, TranslucentNavigation = 134217728, DrawsSystemBarBackgrounds = unchecked((int)0x80000000) }
    [Flags]
    public enum SoftInput { StateUnspecified = 0, StateUnchanged = 1, StateHidden = 2, StateAlwaysHidden = 3, StateVisible = 4, StateAlwaysVisible = 5, AdjustUnspecified = 0, AdjustResize = 16, AdjustPan = 32, AdjustNothing = 48 }
    [Flags]
    public enum GravityFlags { NoGravity = 0, Left = 3, Right = 5, Top = 48, Bottom = 80, CenterHorizontal = 1, CenterVertical = 16, Center = 17, Start = 8388611, End = 8388613, FillHorizontal = 7, FillVertical = 112, Fill = 119, ClipHorizontal = 8, ClipVertical = 128 }
    public enum WindowManagerTypes { Application = 2, ApplicationOverlay = 2038, Toast = 2005 }

    public interface IWindowManager : IViewManager
    {
        Display DefaultDisplay { get; }
    }

    public class Display : Java.Lang.Object
    {
        public int Width => Android.Content.Res.Resources.Instance.DisplayMetrics.WidthPixels;
        public int Height => Android.Content.Res.Resources.Instance.DisplayMetrics.HeightPixels;
        /// <summary>
        /// This is always Rotation0, whatever the device does.
        /// </summary>
        public SurfaceOrientation Rotation => SurfaceOrientation.Rotation0;
        public void GetMetrics(Android.Util.DisplayMetrics outMetrics) { var m = Android.Content.Res.Resources.Instance.DisplayMetrics; outMetrics.WidthPixels = m.WidthPixels; outMetrics.HeightPixels = m.HeightPixels; outMetrics.Density = m.Density; outMetrics.DensityDpi = m.DensityDpi; outMetrics.ScaledDensity = m.ScaledDensity; outMetrics.Xdpi = m.Xdpi; outMetrics.Ydpi = m.Ydpi; }
        /// <summary>
        /// Android's real metrics include the system decorations. This stub copies the same values
        /// as GetMetrics.
        /// </summary>
        public void GetRealMetrics(Android.Util.DisplayMetrics outMetrics) => GetMetrics(outMetrics);
        public void GetSize(Android.Graphics.Point outSize) { outSize.X = Width; outSize.Y = Height; }
        public void GetRealSize(Android.Graphics.Point outSize) => GetSize(outSize);
    }

    public enum SurfaceOrientation { Rotation0 = 0, Rotation90 = 1, Rotation180 = 2, Rotation270 = 3 }

    sealed class WindowManager : Java.Lang.Object, IWindowManager
    {
        internal static readonly WindowManager Instance = new WindowManager();
        public readonly List<View> Views = new List<View>();
        public Display DefaultDisplay { get; } = new Display();
        /// <summary>
        /// Adding the same view twice lists it twice here, where Android throws
        /// IllegalStateException.
        /// </summary>
        public void AddView(View view, ViewGroup.LayoutParams @params) { view.LayoutParameters = @params; Views.Add(view); view.DispatchAttached(true); }
        /// <summary>
        /// A view that is not in the list is ignored silently here, where Android throws
        /// IllegalArgumentException.
        /// </summary>
        public void RemoveView(View view) { if (Views.Remove(view)) view.DispatchAttached(false); }
        public void UpdateViewLayout(View view, ViewGroup.LayoutParams @params) => view.LayoutParameters = @params;
    }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent) { }
        public WindowManagerLayoutParams(WindowManagerTypes type, WindowManagerFlags flags, Android.Graphics.Format format) : base(MatchParent, MatchParent) { Type = type; Flags = flags; Format = format; }
        public WindowManagerLayoutParams(int w, int h, WindowManagerTypes type, WindowManagerFlags flags, Android.Graphics.Format format) : base(w, h) { Type = type; Flags = flags; Format = format; }
        public WindowManagerTypes Type { get; set; } = WindowManagerTypes.Application;
        public WindowManagerFlags Flags { get; set; }
        public Android.Graphics.Format Format { get; set; }
        public GravityFlags Gravity { get; set; }
        public float DimAmount { get; set; }
        public float ScreenBrightness { get; set; } = -1f;
        public float Alpha { get; set; } = 1f;
        public int X { get; set; }
        public int Y { get; set; }
        public int WindowAnimations { get; set; }
        public SoftInput SoftInputMode { get; set; }
    }

    public partial class Window : Java.Lang.Object
    {
        readonly FrameLayout content;

        internal Window(Context context)
        {
            Context = context;
            decor = new Decor(this);
            content = new FrameLayout(context) { Id = Android.Resource.Id.Content };
            decor.AddView(content, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
            decor.DispatchAttached(true);
        }

        public Context Context { get; }
        public View DecorView => decor;
        readonly Decor decor;
        bool traversalScheduled;

        /// <summary>The window's root view.</summary>
        internal class Decor : FrameLayout
        {
            public Decor(Window owner) : base(owner.Context) { Owner = owner; }
            public Window Owner { get; }
        }

        /// <summary>Measures and lays out the views to the screen on the next main-loop turn (unless the window's views were removed by then), then tells the global-layout listeners.</summary>
        internal void ScheduleTraversal()
        {
            if (traversalScheduled) return;
            traversalScheduled = true;
            new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(() =>
            {
                traversalScheduled = false;
                if (!decor.IsAttachedToWindow) return;
                var m = Android.Content.Res.Resources.Instance.DisplayMetrics;
                decor.Measure(View.MeasureSpec.MakeMeasureSpec(m.WidthPixels, MeasureSpecMode.Exactly), View.MeasureSpec.MakeMeasureSpec(m.HeightPixels, MeasureSpecMode.Exactly));
                decor.Layout(0, 0, decor.MeasuredWidth, decor.MeasuredHeight);
                decor.DispatchGlobalLayout();
            });
        }
        public IWindowManager WindowManager => Android.Views.WindowManager.Instance;
        public WindowManagerLayoutParams Attributes { get; set; } = new WindowManagerLayoutParams();
        public View CurrentFocus { get; internal set; }
        public Android.Graphics.Color StatusBarColor { get; set; }
        public Android.Graphics.Color NavigationBarColor { get; set; }
        public Drawable BackgroundDrawable { get; private set; }
        public bool IsActive => true;

        internal void SetContentView(View view)
        {
            content.RemoveAllViews();
            content.AddView(view, view.LayoutParameters ?? new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
            ScheduleTraversal();
        }
        /// <summary>Inflates the layout into the content frame (so its root keeps the layout params the XML gives it).</summary>
        public void SetContentView(int layoutResID)
        {
            content.RemoveAllViews();
            LayoutInflater.From(Context).Inflate(layoutResID, content, true);
            ScheduleTraversal();
        }
        internal void AddContentView(View view) => content.AddView(view);
        public View FindViewById(int id) => DecorView.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;

        public void AddFlags(WindowManagerFlags flags) => Attributes.Flags |= flags;
        public void ClearFlags(WindowManagerFlags flags) => Attributes.Flags &= ~flags;
        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Attributes.Flags = (Attributes.Flags & ~mask) | (flags & mask);
        public void SetStatusBarColor(Android.Graphics.Color color) => StatusBarColor = color;
        public void SetNavigationBarColor(Android.Graphics.Color color) => NavigationBarColor = color;
        public void SetSoftInputMode(SoftInput mode) => Attributes.SoftInputMode = mode;
        public void SetBackgroundDrawable(Drawable drawable) => BackgroundDrawable = drawable;
        public void SetBackgroundDrawableResource(int resId) => BackgroundDrawable = Drawable.FromResource(resId);
        public void SetLayout(int width, int height) { Attributes.Width = width; Attributes.Height = height; }
        public void SetGravity(GravityFlags gravity) => Attributes.Gravity = gravity;
        public void SetDimAmount(float amount) => Attributes.DimAmount = amount;
        public void SetWindowAnimations(int resId) => Attributes.WindowAnimations = resId;
        /// <summary>
        /// This always returns true and never throws. Android throws AndroidRuntimeException once
        /// content has been set.
        /// </summary>
        public bool RequestFeature(WindowFeatures featureId) => true;
        /// <summary>
        /// This is empty, so system-window insets handling never changes.
        /// </summary>
        public void SetDecorFitsSystemWindows(bool decorFitsSystemWindows) { }
    }

    public enum WindowFeatures { NoTitle = 1, ActionBar = 8, ActionBarOverlay = 9, ContentTransitions = 12 }

    public interface IMenuItem : IJavaObject
    {
        int ItemId { get; }
        string TitleFormatted { get; }
        bool IsVisible { get; }
        IMenuItem SetVisible(bool visible);
        IMenuItem SetEnabled(bool enabled);
        IMenuItem SetTitle(string title);
    }

    public interface IMenu : IJavaObject
    {
        int Size();
        IMenuItem GetItem(int index);
        IMenuItem FindItem(int id);
        IMenuItem Add(int groupId, int itemId, int order, string title);
        void Clear();
    }

    sealed class Menu : Java.Lang.Object, IMenu
    {
        readonly List<MenuItem> items = new List<MenuItem>();
        public int Size() => items.Count;
        public IMenuItem GetItem(int index) => items[index];
        public IMenuItem FindItem(int id) => items.Find(i => i.ItemId == id);
        /// <summary>
        /// The group and order arguments are ignored, so items stay in insertion order rather than
        /// Android's order-sorted list.
        /// </summary>
        public IMenuItem Add(int groupId, int itemId, int order, string title) { var i = new MenuItem(itemId, title); items.Add(i); return i; }
        public void Clear() => items.Clear();
    }

    sealed class MenuItem : Java.Lang.Object, IMenuItem
    {
        public MenuItem(int id, string title) { ItemId = id; TitleFormatted = title; }
        public int ItemId { get; }
        public string TitleFormatted { get; private set; }
        public bool IsVisible { get; private set; } = true;
        public bool IsEnabled { get; private set; } = true;
        public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
        public IMenuItem SetEnabled(bool enabled) { IsEnabled = enabled; return this; }
        public IMenuItem SetTitle(string title) { TitleFormatted = title; return this; }
    }

    public class MenuInflater : Java.Lang.Object
    {
        public MenuInflater(Context context) { }
        /// <summary>
        /// This is empty, so no items are ever added from the menu resource.
        /// </summary>
        public void Inflate(int menuRes, IMenu menu) { }
    }

    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3, Outside = 4, PointerDown = 5, PointerUp = 6, Mask = 255 }

    public sealed class MotionEvent : Java.Lang.Object
    {
        float x, y;
        MotionEvent(MotionEventActions action, float x, float y, long time) { Action = action; this.x = RawX = x; this.y = RawY = y; EventTime = DownTime = time; }
        /// <summary>
        /// The metaState argument is dropped.
        /// </summary>
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState) => new MotionEvent(action, x, y, eventTime) { DownTime = downTime };
        /// <summary>
        /// Only one pointer is modelled: its index and id are always 0, and other ids are not
        /// found.
        /// </summary>
        public int ActionIndex => 0;
        public int GetPointerId(int pointerIndex) => 0;
        public int FindPointerIndex(int pointerId) => pointerId == 0 ? 0 : -1;
        public MotionEventActions Action { get; set; }
        public void OffsetLocation(float deltaX, float deltaY) { x += deltaX; y += deltaY; }
        public MotionEventActions ActionMasked => Action & MotionEventActions.Mask;
        public long DownTime { get; private set; }
        public long EventTime { get; }
        public int PointerCount => 1;
        public float GetX() => x;
        public float GetY() => y;
        public float GetX(int pointerIndex) => x;
        public float GetY(int pointerIndex) => y;
        public float RawX { get; }
        public float RawY { get; }
        public void SetLocation(float x, float y) { this.x = x; this.y = y; }
        /// <summary>
        /// Android returns the event to a pool; this stub does nothing.
        /// </summary>
        public void Recycle() { }
    }

    public enum KeyEventActions { Down = 0, Up = 1, Multiple = 2 }

    public enum Keycode { Unknown = 0, Home = 3, Back = 4, Call = 5, Endcall = 6, Num0 = 7, Num1 = 8, DpadUp = 19, DpadDown = 20, DpadLeft = 21, DpadRight = 22, DpadCenter = 23, VolumeUp = 24, VolumeDown = 25, Power = 26, Enter = 66, Del = 67, Menu = 82, Search = 84, MediaPlayPause = 85, Escape = 111, Forward = 125 }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code) { Action = action; KeyCode = code; }
        public KeyEventActions Action { get; }
        public Keycode KeyCode { get; }
    }
}
