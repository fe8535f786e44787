// Stand-in for Android: Android.Graphics.Drawables (drawables keep their bounds, colors and state).
using System;
using System.Linq;
using System.Xml.Linq;
using Android.Content.Res;
using Android.Runtime;

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public Drawable() { }
        protected Drawable(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>The resource this drawable was loaded from (0 when built in code).</summary>
        public int ResourceId { get; internal set; }
        static int Dimension(XAttribute value) => value == null ? -1 : (int)ResourceTable.ParseDimension((string)value, Resources.Instance.DisplayMetrics);
        internal static Drawable FromResource(int id)
        {
            if (id == 0) return null;
            var value = ResourceTable.Value(id);
            if (value != null && value.StartsWith("#")) return new ColorDrawable(new Color(ResourceTable.ParseColor(value))) { ResourceId = id };
            using (var stream = ResourceTable.Open(id, out _))
            {
                var root = stream == null ? null : XDocument.Load(stream).Root;
                XNamespace android = "http://schemas.android.com/apk/res/android";
                // A layer list becomes a LayerDrawable whose layers keep their ids.
                if (root?.Name.LocalName == "layer-list")
                {
                    var items = root.Elements("item").ToList();
                    // Every layer is a plain empty Drawable here; Android inflates each item's
                    // drawable.
                    var layers = new LayerDrawable(items.Select(i => new Drawable()).ToArray()) { ResourceId = id };
                    for (var i = 0; i < items.Count; i++)
                        layers.SetId(i, ResourceTable.IdOf((string)items[i].Attribute(android + "id") ?? ""));
                    return layers;
                }
                // A shape becomes a GradientDrawable with its shape and fill colour.
                if (root?.Name.LocalName == "shape")
                {
                    var shape = new GradientDrawable { ResourceId = id };
                    shape.SetShape((string)root.Attribute(android + "shape") switch { "oval" => ShapeType.Oval, "line" => ShapeType.Line, "ring" => ShapeType.Ring, _ => ShapeType.Rectangle });
                    var solid = (string)root.Element("solid")?.Attribute(android + "color");
                    if (solid != null && solid.StartsWith("#")) shape.SetColor(ResourceTable.ParseColor(solid));
                    // <size> gives the shape its own size.
                    var size = root.Element("size");
                    if (size != null) shape.SetSize(Dimension(size.Attribute(android + "width")), Dimension(size.Attribute(android + "height")));
                    return shape;
                }
                // An animation list becomes an AnimationDrawable with its frames (their drawables) and their durations.
                if (root?.Name.LocalName == "animation-list")
                {
                    var animation = new AnimationDrawable { ResourceId = id, OneShot = (bool?)root.Attribute(android + "oneshot") ?? false };
                    foreach (var item in root.Elements("item"))
                        animation.AddFrame(FromResource(ResourceTable.IdOf((string)item.Attribute(android + "drawable"))) ?? new Drawable(), (int?)item.Attribute(android + "duration") ?? 0);
                    return animation;
                }
            }
            return new Drawable { ResourceId = id };
        }

        public Rect Bounds { get; set; } = new Rect();
        public virtual void SetBounds(int left, int top, int right, int bottom) { Bounds = new Rect(left, top, right, bottom); OnBoundsChange(Bounds); }
        public void SetBounds(Rect bounds) => SetBounds(bounds.Left, bounds.Top, bounds.Right, bounds.Bottom);
        protected virtual void OnBoundsChange(Rect bounds) { }
        /// <summary>PixelFormat of the drawable (Translucent unless a subclass knows better).</summary>
        public virtual int Opacity => -3;
        public interface ICallback : IJavaObject { void InvalidateDrawable(Drawable who); }
        public ICallback Callback { get; set; }
        public virtual void SetHotspot(float x, float y) { }
        public virtual int IntrinsicWidth => -1;
        public virtual int IntrinsicHeight => -1;
        public virtual int Alpha { get; set; } = 255;
        public virtual void SetAlpha(int alpha) => Alpha = alpha;
        public ColorFilter ColorFilter { get; private set; }
        public virtual void SetColorFilter(ColorFilter colorFilter) => ColorFilter = colorFilter;
        public void SetColorFilter(Color color, PorterDuff.Mode mode) => ColorFilter = new PorterDuffColorFilter(color, mode);
        public void ClearColorFilter() => ColorFilter = null;
        public ColorStateList TintList { get; private set; }
        public virtual void SetTint(int tintColor) => TintList = ColorStateList.ValueOf(new Color(tintColor));
        public virtual void SetTintList(ColorStateList tint) => TintList = tint;
        public PorterDuff.Mode TintMode { get; private set; } = PorterDuff.Mode.SrcIn;
        public virtual void SetTintMode(PorterDuff.Mode tintMode) => TintMode = tintMode;
        public int[] GetState() => state;
        int[] state = new int[0];
        /// <summary>
        /// Always calls OnStateChange; Android skips it and returns false when the new state equals
        /// the old.
        /// </summary>
        public virtual bool SetState(int[] stateSet) { state = stateSet ?? new int[0]; return OnStateChange(state); }
        protected virtual bool OnStateChange(int[] state) => false;
        public virtual bool IsStateful => false;
        /// <summary>
        /// Always true; Android returns whether visibility changed.
        /// </summary>
        public bool SetVisible(bool visible, bool restart) { IsVisible = visible; return true; }
        public bool IsVisible { get; private set; } = true;
        public virtual Drawable Mutate() => this;
        public virtual void Draw(Canvas canvas) { }
        /// <summary>
        /// Empty, so the Callback is never told, unlike Android, which calls InvalidateDrawable on
        /// it.
        /// </summary>
        public void InvalidateSelf() { }
        public Drawable Current => this;
        public int Level { get; private set; }
        /// <summary>
        /// Always true; Android returns false when the level is unchanged.
        /// </summary>
        public bool SetLevel(int level) { Level = level; return true; }
        public ConstantState GetConstantState() => new ConstantState(this);
        public class ConstantState : Java.Lang.Object
        {
            readonly Drawable d;
            internal ConstantState(Drawable d) { this.d = d; }
            /// <summary>
            /// Returns the same instance, so changes show in both; Android builds a new drawable
            /// that shares the state.
            /// </summary>
            public Drawable NewDrawable() => d;
        }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable() { }
        public ColorDrawable(Color color) { Color = color; }
        public Color Color { get; set; }
        public override void Draw(Canvas canvas) => canvas.DrawColor(Color);
    }
}
