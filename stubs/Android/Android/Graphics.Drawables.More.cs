// Stand-in for Android: shape, gradient, layer, state-list and wrapping drawables (they keep their settings).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content.Res;
using Android.Graphics.Drawables.Shapes;
using Android.Views;

namespace Android.Graphics.Drawables.Shapes
{
    public abstract class Shape : Java.Lang.Object
    {
        public float Width { get; private set; }
        public float Height { get; private set; }
        public void Resize(float width, float height) { Width = width; Height = height; }
        /// <summary>
        /// Empty here, so no shape, and so no ShapeDrawable, paints anything; on Android a
        /// RectShape fills its rectangle and an OvalShape its oval.
        /// </summary>
        public virtual void Draw(Canvas canvas, Paint paint) { }
    }
    public class RectShape : Shape { }
    public class OvalShape : RectShape { }
    public class RoundRectShape : RectShape
    {
        /// <summary>
        /// Keeps only the outer radii; inset and innerRadii are dropped, while Android uses them to
        /// cut an inner rounded rectangle.
        /// </summary>
        public RoundRectShape(float[] outerRadii, RectF inset, float[] innerRadii) { OuterRadii = outerRadii; }
        public float[] OuterRadii { get; }
    }
    public class ArcShape : RectShape
    {
        public ArcShape(float startAngle, float sweepAngle) { StartAngle = startAngle; SweepAngle = sweepAngle; }
        public float StartAngle { get; }
        public float SweepAngle { get; }
    }
    public class PathShape : Shape
    {
        /// <summary>
        /// stdWidth and stdHeight are dropped; Android scales the path from that size to the
        /// shape's size.
        /// </summary>
        public PathShape(Path path, float stdWidth, float stdHeight) { Path = path; }
        public Path Path { get; }
    }
}

namespace Android.Graphics.Drawables
{
    public class ShapeDrawable : Drawable
    {
        public ShapeDrawable() { }
        public ShapeDrawable(Shape s) { Shape = s; }
        public Shape Shape { get; set; }
        public Paint Paint { get; } = new Paint();
        int width = -1, height = -1;
        public override int IntrinsicWidth => width;
        public override int IntrinsicHeight => height;
        public void SetIntrinsicWidth(int w) => width = w;
        public void SetIntrinsicHeight(int h) => height = h;
        public override void Draw(Canvas canvas) => Shape?.Draw(canvas, Paint);
    }

    public enum ShapeType { Rectangle = 0, Oval = 1, Line = 2, Ring = 3 }
    public enum GradientType { LinearGradient = 0, RadialGradient = 1, SweepGradient = 2 }

    public class GradientDrawable : Drawable
    {
        public enum Orientation { TopBottom, TrBl, RightLeft, BrTl, BottomTop, BlTr, LeftRight, TlBr }

        public GradientDrawable() { }
        public GradientDrawable(Orientation orientation, int[] colors) { GetOrientation = orientation; Colors = colors; }
        public ShapeType Shape { get; private set; }
        public Orientation GetOrientation { get; private set; } = Orientation.TopBottom;
        public void SetOrientation(Orientation o) => GetOrientation = o;
        public int[] Colors { get; private set; }
        public ColorStateList Color { get; private set; }
        public float CornerRadius { get; private set; }
        public float[] CornerRadii { get; private set; }
        public int StrokeWidth { get; private set; }
        public ColorStateList StrokeColor { get; private set; }
        public GradientType GradientType { get; set; }
        public float GradientRadius { get; set; }
        int width = -1, height = -1;
        public override int IntrinsicWidth => width;
        public override int IntrinsicHeight => height;

        public void SetShape(ShapeType shape) => Shape = shape;
        public void SetColor(int argb) => Color = ColorStateList.ValueOf(new Color(argb));
        public void SetColor(ColorStateList colorStateList) => Color = colorStateList;
        public void SetColors(int[] colors) => Colors = colors;
        public void SetCornerRadius(float radius) => CornerRadius = radius;
        public void SetCornerRadii(float[] radii) => CornerRadii = radii;
        public void SetStroke(int width, int color) { StrokeWidth = width; StrokeColor = ColorStateList.ValueOf(new Color(color)); }
        public void SetStroke(int width, ColorStateList colorStateList) { StrokeWidth = width; StrokeColor = colorStateList; }
        /// <summary>
        /// Dash width and gap are dropped, so the stroke is stored as solid; Android draws it
        /// dashed.
        /// </summary>
        public void SetStroke(int width, int color, float dashWidth, float dashGap) => SetStroke(width, color);
        public void SetSize(int width, int height) { this.width = width; this.height = height; }
        public void SetGradientType(GradientType type) => GradientType = type;
        public void SetGradientRadius(float radius) => GradientRadius = radius;
        /// <summary>
        /// The centre is ignored; Android uses it to place radial and sweep gradients.
        /// </summary>
        public void SetGradientCenter(float x, float y) { }
    }

    public class LayerDrawable : Drawable
    {
        sealed class Layer
        {
            public Drawable Drawable;
            public int Id = View.NoId;
            public int Left, Top, Right, Bottom;
        }
        readonly List<Layer> layers;
        public LayerDrawable(Drawable[] layers) { this.layers = layers.Select(d => new Layer { Drawable = d }).ToList(); }
        public int NumberOfLayers => layers.Count;
        public Drawable GetDrawable(int index) => layers[index].Drawable;
        public int GetId(int index) => layers[index].Id;
        public void SetId(int index, int id) => layers[index].Id = id;
        /// <summary>
        /// Gives the first layer with the id; Android searches from the last layer down, so
        /// duplicate ids pick different layers.
        /// </summary>
        public Drawable FindDrawableByLayerId(int id) => layers.FirstOrDefault(l => l.Id == id)?.Drawable;
        public bool SetDrawableByLayerId(int id, Drawable drawable)
        {
            var layer = layers.FirstOrDefault(l => l.Id == id);
            if (layer == null) return false;
            layer.Drawable = drawable;
            return true;
        }
        public void SetDrawable(int index, Drawable drawable) => layers[index].Drawable = drawable;
        public int AddLayer(Drawable dr) { layers.Add(new Layer { Drawable = dr }); return layers.Count - 1; }
        public void SetLayerInset(int index, int l, int t, int r, int b) { var x = layers[index]; x.Left = l; x.Top = t; x.Right = r; x.Bottom = b; }
        /// <summary>
        /// Layer insets are not added here; Android adds each layer's insets to its size.
        /// </summary>
        public override int IntrinsicWidth => layers.Count == 0 ? -1 : layers.Max(l => l.Drawable?.IntrinsicWidth ?? -1);
        public override int IntrinsicHeight => layers.Count == 0 ? -1 : layers.Max(l => l.Drawable?.IntrinsicHeight ?? -1);
        public override void Draw(Canvas canvas) { foreach (var l in layers) l.Drawable?.Draw(canvas); }
        public override bool SetState(int[] stateSet) { base.SetState(stateSet); foreach (var l in layers) l.Drawable?.SetState(stateSet); return true; }
    }

    public class RippleDrawable : LayerDrawable
    {
        public RippleDrawable(ColorStateList color, Drawable content, Drawable mask) : base(content == null ? new Drawable[0] : new[] { content }) { Color = color; Mask = mask; }
        public ColorStateList Color { get; private set; }
        public Drawable Mask { get; }
        public void SetColor(ColorStateList color) => Color = color;
    }

    public class StateListDrawable : Drawable
    {
        readonly List<(int[] states, Drawable drawable)> items = new List<(int[], Drawable)>();
        public void AddState(int[] stateSet, Drawable drawable) => items.Add((stateSet, drawable));
        /// <summary>The drawable of the first state set that the current state matches.</summary>
        public Drawable CurrentDrawable
        {
            get
            {
                var state = GetState();
                foreach (var (states, drawable) in items)
                    if (states.All(s => s >= 0 ? state.Contains(s) : !state.Contains(-s))) return drawable;
                return null;
            }
        }
        public override void Draw(Canvas canvas) => CurrentDrawable?.Draw(canvas);
        /// <summary>The current drawable's size, as a DrawableContainer's.</summary>
        public override int IntrinsicWidth => CurrentDrawable?.IntrinsicWidth ?? -1;
        public override int IntrinsicHeight => CurrentDrawable?.IntrinsicHeight ?? -1;
    }

    public abstract class DrawableWrapper : Drawable
    {
        protected DrawableWrapper(Drawable drawable) { Drawable = drawable; }
        public Drawable Drawable { get; set; }
        public override int IntrinsicWidth => Drawable?.IntrinsicWidth ?? -1;
        public override int IntrinsicHeight => Drawable?.IntrinsicHeight ?? -1;
        public override void Draw(Canvas canvas) => Drawable?.Draw(canvas);
    }

    public enum ClipDrawableOrientation { Horizontal = 1, Vertical = 2 }

    /// <summary>
    /// Draws the whole wrapped drawable; the level does not clip it as on Android.
    /// </summary>
    public class ClipDrawable : DrawableWrapper
    {
        public ClipDrawable(Drawable drawable, GravityFlags gravity, ClipDrawableOrientation orientation) : base(drawable) { Gravity = gravity; Orientation = orientation; }
        public GravityFlags Gravity { get; }
        public ClipDrawableOrientation Orientation { get; }
    }

    public class ScaleDrawable : DrawableWrapper
    {
        public ScaleDrawable(Drawable drawable, GravityFlags gravity, float scaleWidth, float scaleHeight) : base(drawable) { Gravity = gravity; ScaleWidth = scaleWidth; ScaleHeight = scaleHeight; }
        public GravityFlags Gravity { get; }
        public float ScaleWidth { get; }
        public float ScaleHeight { get; }
    }

    public class RotateDrawable : DrawableWrapper
    {
        public RotateDrawable() : base(null) { }
        public float FromDegrees { get; set; }
        public float ToDegrees { get; set; } = 360f;
        public float PivotX { get; set; } = 0.5f;
        public float PivotY { get; set; } = 0.5f;
    }

    /// <summary>
    /// Intrinsic size is the wrapped drawable's alone here; Android adds the insets.
    /// </summary>
    public class InsetDrawable : DrawableWrapper
    {
        public InsetDrawable(Drawable drawable, int inset) : base(drawable) { InsetLeft = InsetTop = InsetRight = InsetBottom = inset; }
        public InsetDrawable(Drawable drawable, int insetLeft, int insetTop, int insetRight, int insetBottom) : base(drawable) { InsetLeft = insetLeft; InsetTop = insetTop; InsetRight = insetRight; InsetBottom = insetBottom; }
        public int InsetLeft { get; }
        public int InsetTop { get; }
        public int InsetRight { get; }
        public int InsetBottom { get; }
    }

    public interface IAnimatable : Android.Runtime.IJavaObject
    {
        bool IsRunning { get; }
        void Start();
        void Stop();
    }

    /// <summary>Frame animation: while running, the current frame advances on the main loop by each frame's duration.</summary>
    public class AnimationDrawable : Drawable, IAnimatable
    {
        readonly List<(Drawable frame, int duration)> frames = new List<(Drawable, int)>();
        readonly Android.OS.Handler handler = new Android.OS.Handler(Android.OS.Looper.MainLooper);
        public bool OneShot { get; set; }
        public int NumberOfFrames => frames.Count;
        public int CurrentFrame { get; private set; }
        public bool IsRunning { get; private set; }
        public void AddFrame(Drawable frame, int duration) => frames.Add((frame, duration));
        public Drawable GetFrame(int index) => frames[index].frame;
        public int GetDuration(int i) => frames[i].duration;
        public void Start()
        {
            if (IsRunning || frames.Count == 0) return;
            IsRunning = true;
            CurrentFrame = 0;
            Next();
        }
        void Next() => handler.PostDelayed(() =>
        {
            if (!IsRunning) return;
            if (CurrentFrame + 1 >= frames.Count && OneShot) { IsRunning = false; return; }
            CurrentFrame = (CurrentFrame + 1) % frames.Count;
            Next();
        }, Math.Max(16, frames[CurrentFrame].duration));
        public void Stop() { IsRunning = false; handler.RemoveCallbacksAndMessages(null); }
        public override void Draw(Canvas canvas) { if (frames.Count > 0) frames[CurrentFrame].frame?.Draw(canvas); }
        /// <summary>The current frame's size, as a DrawableContainer's.</summary>
        public override int IntrinsicWidth => frames.Count > 0 ? frames[CurrentFrame].frame.IntrinsicWidth : -1;
        public override int IntrinsicHeight => frames.Count > 0 ? frames[CurrentFrame].frame.IntrinsicHeight : -1;
    }
}
