// Stand-in for Android: Android.Graphics canvas, paint, paths and bitmaps (they keep what they are given; nothing is rasterized).
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Graphics
{
    public class Canvas : Java.Lang.Object
    {
        int saves;
        public Canvas() { }
        public Canvas(Bitmap bitmap) { Bitmap = bitmap; }
        public Bitmap Bitmap { get; private set; }
        public int Width => Bitmap?.Width ?? 0;
        public int Height => Bitmap?.Height ?? 0;
        /// <summary>The drawing calls made on this canvas, in order (by name).</summary>
        public List<string> Operations { get; } = new List<string>();
        void Op(string name) => Operations.Add(name);

        public void SetBitmap(Bitmap bitmap) => Bitmap = bitmap;
        public int Save() => ++saves;
        public void Restore() { if (saves > 0) saves--; }
        /// <summary>
        /// Translate, Scale and both Rotate overloads only record their name, so no transformation
        /// is tracked. Android's canvas would apply it to its current matrix.
        /// </summary>
        public void RestoreToCount(int saveCount) => saves = Math.Min(saves, saveCount - 1);
        public void Translate(float dx, float dy) => Op("translate");
        public void Scale(float sx, float sy) => Op("scale");
        public void Rotate(float degrees) => Op("rotate");
        public void Rotate(float degrees, float px, float py) => Op("rotate");
        /// <summary>
        /// The clip overloads always return true and do not narrow any region. Android returns
        /// false when the resulting clip is empty.
        /// </summary>
        public bool ClipPath(Path path) { Op("clipPath"); return true; }
        public bool ClipRect(Rect rect) { Op("clipRect"); return true; }
        public bool ClipRect(RectF rect) { Op("clipRect"); return true; }
        public bool ClipRect(float left, float top, float right, float bottom) { Op("clipRect"); return true; }
        public void DrawColor(Color color) => Op("drawColor");
        public void DrawColor(Color color, PorterDuff.Mode mode) => Op("drawColor");
        public void DrawPath(Path path, Paint paint) => Op("drawPath");
        public void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint) => Op("drawLine");
        public void DrawLines(float[] pts, Paint paint) => Op("drawLines");
        public void DrawLines(float[] pts, int offset, int count, Paint paint) => Op("drawLines");
        public void DrawCircle(float cx, float cy, float radius, Paint paint) => Op("drawCircle");
        public void DrawRect(Rect r, Paint paint) => Op("drawRect");
        public void DrawRect(RectF r, Paint paint) => Op("drawRect");
        public void DrawRect(float left, float top, float right, float bottom, Paint paint) => Op("drawRect");
        public void DrawRoundRect(RectF rect, float rx, float ry, Paint paint) => Op("drawRoundRect");
        public void DrawRoundRect(float left, float top, float right, float bottom, float rx, float ry, Paint paint) => Op("drawRoundRect");
        public void DrawOval(RectF oval, Paint paint) => Op("drawOval");
        public void DrawOval(float left, float top, float right, float bottom, Paint paint) => Op("drawOval");
        public bool ClipOutPath(Path path) { Op("clipOutPath"); return true; }
        public bool ClipOutRect(RectF rect) { Op("clipOutRect"); return true; }
        public void DrawArc(RectF oval, float startAngle, float sweepAngle, bool useCenter, Paint paint) => Op("drawArc");
        public void DrawText(string text, float x, float y, Paint paint) => Op("drawText");
        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint) => Op("drawBitmap");
        public void DrawBitmap(Bitmap bitmap, Rect src, Rect dst, Paint paint) => Op("drawBitmap");
        public void DrawBitmap(Bitmap bitmap, Rect src, RectF dst, Paint paint) => Op("drawBitmap");
        public void DrawBitmap(Bitmap bitmap, Matrix matrix, Paint paint) => Op("drawBitmap");
        public void DrawPaint(Paint paint) => Op("drawPaint");
    }

    public class Matrix : Java.Lang.Object
    {
        /// <summary>
        /// Invert always returns true and leaves the inverse untouched, where Android returns false
        /// for a non-invertible matrix. MapPoints and the Post/Set methods also leave the matrix
        /// and the points unchanged.
        /// </summary>
        public bool Invert(Matrix inverse) => true;
        public void MapPoints(float[] pts) { }
        public void Reset() { }
        public bool PostScale(float sx, float sy) => true;
        public bool PostTranslate(float dx, float dy) => true;
        public bool PostRotate(float degrees) => true;
        public bool PostRotate(float degrees, float px, float py) => true;
        public bool SetScale(float sx, float sy) => true;
    }

    public class Paint : Java.Lang.Object
    {
        public enum Style { Fill = 0, Stroke = 1, FillAndStroke = 2 }
        public enum Cap { Butt = 0, Round = 1, Square = 2 }
        public enum Join { Miter = 0, Round = 1, Bevel = 2 }
        public enum Align { Left = 0, Center = 1, Right = 2 }

        public class FontMetrics : Java.Lang.Object
        {
            public float Ascent, Bottom, Descent, Leading, Top;
        }

        public Paint() { }
        public Paint(PaintFlags flags) { Flags = flags; AntiAlias = (flags & PaintFlags.AntiAlias) != 0; }
        /// <summary>
        /// This constructor copies only color, stroke width, text size, antialiasing and style.
        /// Android's copy constructor copies every setting, such as shader, typeface and flags.
        /// </summary>
        public Paint(Paint paint) { Color = paint.Color; StrokeWidth = paint.StrokeWidth; TextSize = paint.TextSize; AntiAlias = paint.AntiAlias; style = paint.style; }

        Style style;
        public PaintFlags Flags { get; set; }
        public Color Color { get; set; } = Color.Black;
        public int Alpha { get => Color.A; set => Color = new Color(Color.R, Color.G, Color.B, value); }
        public float StrokeWidth { get; set; }
        public float TextSize { get; set; } = 12f;
        public bool AntiAlias { get; set; }
        public bool Dither { get; set; }
        public bool FilterBitmap { get; set; }
        public Cap StrokeCap { get; set; }
        public Join StrokeJoin { get; set; }
        public Align TextAlign { get; set; }
        public Typeface Typeface { get; set; }
        public Shader Shader { get; private set; }
        public Xfermode Xfermode { get; private set; }
        public PathEffect PathEffect { get; set; }
        public ColorFilter ColorFilter { get; set; }

        public Style GetStyle() => style;
        /// <summary>
        /// Like the copy constructor, Set copies only a subset of the source paint. The omitted
        /// settings include flags, stroke cap and join, shader, Xfermode and path effect.
        /// </summary>
        public void Set(Paint src) { Color = src.Color; StrokeWidth = src.StrokeWidth; TextSize = src.TextSize; AntiAlias = src.AntiAlias; style = src.style; Typeface = src.Typeface; ColorFilter = src.ColorFilter; }
        public ColorFilter SetColorFilter(ColorFilter filter) => ColorFilter = filter;
        public void SetStyle(Style value) => style = value;
        public void SetARGB(int a, int r, int g, int b) => Color = new Color(r, g, b, a);
        public Shader SetShader(Shader shader) => Shader = shader;
        public Xfermode SetXfermode(Xfermode xfermode) => Xfermode = xfermode;
        public PathEffect SetPathEffect(PathEffect effect) => PathEffect = effect;
        public Typeface SetTypeface(Typeface typeface) => Typeface = typeface;
        /// <summary>
        /// The shadow arguments are ignored here, where Android stores the shadow on the paint.
        /// </summary>
        public void SetShadowLayer(float radius, float dx, float dy, Color shadowColor) { }
        /// <summary>Text width estimated from the text size (no fonts are measured here).</summary>
        public float MeasureText(string text) => (text?.Length ?? 0) * TextSize * 0.55f;
        public void GetTextBounds(string text, int start, int end, Rect bounds) => bounds.Set(0, (int)-TextSize, (int)MeasureText(text.Substring(start, end - start)), 0);
        /// <summary>
        /// The metrics are fixed multiples of the text size, whatever the typeface. With a text
        /// size of 20, the ascent is -18.6 and the descent is 4.8.
        /// </summary>
        public FontMetrics GetFontMetrics() => new FontMetrics { Ascent = -0.93f * TextSize, Top = -1.06f * TextSize, Descent = 0.24f * TextSize, Bottom = 0.27f * TextSize };
        public float Ascent() => -0.93f * TextSize;
        public float Descent() => 0.24f * TextSize;
    }

    [Flags]
    public enum PaintFlags { AntiAlias = 1, FilterBitmap = 2, Dither = 4, UnderlineText = 8, StrikeThruText = 16, FakeBoldText = 32 }

    public class Typeface : Java.Lang.Object
    {
        Typeface(string family, TypefaceStyle style) { Family = family; Style = style; }
        public string Family { get; }
        public TypefaceStyle Style { get; }
        public static Typeface Default { get; } = new Typeface("sans-serif", TypefaceStyle.Normal);
        public static Typeface DefaultBold { get; } = new Typeface("sans-serif", TypefaceStyle.Bold);
        public static Typeface SansSerif { get; } = new Typeface("sans-serif", TypefaceStyle.Normal);
        public static Typeface Serif { get; } = new Typeface("serif", TypefaceStyle.Normal);
        public static Typeface Monospace { get; } = new Typeface("monospace", TypefaceStyle.Normal);
        public static Typeface Create(string familyName, TypefaceStyle style) => new Typeface(familyName, style);
        public static Typeface Create(Typeface family, TypefaceStyle style) => new Typeface(family?.Family, style);
        /// <summary>
        /// The asset is never opened: its path simply becomes the family name, whereas Android
        /// loads the font file.
        /// </summary>
        public static Typeface CreateFromAsset(Android.Content.Res.AssetManager mgr, string path) => new Typeface(path, TypefaceStyle.Normal);
    }

    public enum TypefaceStyle { Normal = 0, Bold = 1, Italic = 2, BoldItalic = 3 }

    public class Path : Java.Lang.Object
    {
        public enum Direction { Cw = 0, Ccw = 1 }
        public enum FillType { Winding = 0, EvenOdd = 1, InverseWinding = 2, InverseEvenOdd = 3 }
        public enum Op { Difference = 0, Intersect = 1, Union = 2, Xor = 3, ReverseDifference = 4 }

        /// <summary>
        /// A path keeps only its bounding box. Curves and arcs add their control points or their
        /// whole oval, and Close, Transform and fill type never change the bounds.
        /// </summary>
        readonly RectF bounds = new RectF();
        bool empty = true;
        public Path() { }
        public Path(Path src) { bounds.Set(src.bounds.Left, src.bounds.Top, src.bounds.Right, src.bounds.Bottom); empty = src.empty; }
        void Include(float x, float y)
        {
            if (empty) { bounds.Set(x, y, x, y); empty = false; return; }
            bounds.Set(Math.Min(bounds.Left, x), Math.Min(bounds.Top, y), Math.Max(bounds.Right, x), Math.Max(bounds.Bottom, y));
        }
        public bool IsEmpty => empty;
        public FillType GetFillType() => fill;
        public void SetFillType(FillType ft) => fill = ft;
        FillType fill;
        public void Reset() { empty = true; bounds.Set(0, 0, 0, 0); }
        public void Rewind() => Reset();
        public void MoveTo(float x, float y) => Include(x, y);
        public void LineTo(float x, float y) => Include(x, y);
        public void QuadTo(float x1, float y1, float x2, float y2) { Include(x1, y1); Include(x2, y2); }
        public void CubicTo(float x1, float y1, float x2, float y2, float x3, float y3) { Include(x1, y1); Include(x2, y2); Include(x3, y3); }
        public void ArcTo(RectF oval, float startAngle, float sweepAngle) { Include(oval.Left, oval.Top); Include(oval.Right, oval.Bottom); }
        public void ArcTo(float left, float top, float right, float bottom, float startAngle, float sweepAngle, bool forceMoveTo) { Include(left, top); Include(right, bottom); }
        public void ArcTo(RectF oval, float startAngle, float sweepAngle, bool forceMoveTo) => ArcTo(oval, startAngle, sweepAngle);
        public void AddArc(RectF oval, float startAngle, float sweepAngle) => ArcTo(oval, startAngle, sweepAngle);
        public void Close() { }
        public void AddCircle(float x, float y, float radius, Direction dir) { Include(x - radius, y - radius); Include(x + radius, y + radius); }
        public void AddRect(RectF rect, Direction dir) { Include(rect.Left, rect.Top); Include(rect.Right, rect.Bottom); }
        public void AddRect(float left, float top, float right, float bottom, Direction dir) { Include(left, top); Include(right, bottom); }
        public void AddOval(RectF oval, Direction dir) => AddRect(oval, dir);
        public void AddOval(float left, float top, float right, float bottom, Direction dir) => AddRect(left, top, right, bottom, dir);
        public void AddRoundRect(RectF rect, float rx, float ry, Direction dir) => AddRect(rect, dir);
        public void AddRoundRect(RectF rect, float[] radii, Direction dir) => AddRect(rect, dir);
        public void AddRoundRect(float left, float top, float right, float bottom, float rx, float ry, Direction dir) => AddRect(left, top, right, bottom, dir);
        public void AddPath(Path src) { if (!src.empty) { Include(src.bounds.Left, src.bounds.Top); Include(src.bounds.Right, src.bounds.Bottom); } }
        /// <summary>
        /// The op is ignored and the other path's bounds are always unioned in, where Android
        /// computes the actual difference, intersection and so on.
        /// </summary>
        public bool InvokeOp(Path path, Op op) { AddPath(path); return true; }
        public void ComputeBounds(RectF outBounds, bool exact) => outBounds.Set(bounds.Left, bounds.Top, bounds.Right, bounds.Bottom);
        public void Offset(float dx, float dy) { if (!empty) bounds.Set(bounds.Left + dx, bounds.Top + dy, bounds.Right + dx, bounds.Bottom + dy); }
        public void Transform(Matrix matrix) { }
    }

    public class Shader : Java.Lang.Object
    {
        public enum TileMode { Clamp = 0, Repeat = 1, Mirror = 2 }
    }

    public class LinearGradient : Shader
    {
        public LinearGradient(float x0, float y0, float x1, float y1, int[] colors, float[] positions, TileMode tile) { Colors = colors; }
        public LinearGradient(float x0, float y0, float x1, float y1, Color color0, Color color1, TileMode tile) { Colors = new int[] { color0, color1 }; }
        public int[] Colors { get; }
    }

    public class RadialGradient : Shader
    {
        public RadialGradient(float centerX, float centerY, float radius, int[] colors, float[] stops, TileMode tileMode) { Colors = colors; }
        public RadialGradient(float centerX, float centerY, float radius, int centerColor, int edgeColor, TileMode tileMode) { Colors = new[] { centerColor, edgeColor }; }
        public int[] Colors { get; }
    }

    public class BitmapShader : Shader
    {
        public BitmapShader(Bitmap bitmap, TileMode tileX, TileMode tileY) { Bitmap = bitmap; }
        public Bitmap Bitmap { get; }
    }

    public class Xfermode : Java.Lang.Object { }

    public class PorterDuffXfermode : Xfermode
    {
        public PorterDuffXfermode(PorterDuff.Mode mode) { Mode = mode; }
        public PorterDuff.Mode Mode { get; }
    }

    public class PorterDuff : Java.Lang.Object
    {
        public enum Mode { Clear = 0, Src = 1, Dst = 2, SrcOver = 3, DstOver = 4, SrcIn = 5, DstIn = 6, SrcOut = 7, DstOut = 8, SrcAtop = 9, DstAtop = 10, Xor = 11, Darken = 16, Lighten = 17, Multiply = 13, Screen = 14, Add = 12, Overlay = 15 }
    }

    public class ColorFilter : Java.Lang.Object { }

    public class PorterDuffColorFilter : ColorFilter
    {
        public PorterDuffColorFilter(Color color, PorterDuff.Mode mode) { Color = color; Mode = mode; }
        public Color Color { get; }
        public PorterDuff.Mode Mode { get; }
    }

    public class PathEffect : Java.Lang.Object { }

    public class CornerPathEffect : PathEffect
    {
        public CornerPathEffect(float radius) { Radius = radius; }
        public float Radius { get; }
    }

    public class DashPathEffect : PathEffect
    {
        public DashPathEffect(float[] intervals, float phase) { Intervals = intervals; }
        public float[] Intervals { get; }
    }

    public sealed class Bitmap : Java.Lang.Object
    {
        public sealed class Config : Java.Lang.Object
        {
            Config(string name) { Name = name; }
            public string Name { get; }
            public static Config Argb8888 { get; } = new Config("ARGB_8888");
            public static Config Rgb565 { get; } = new Config("RGB_565");
            public static Config Alpha8 { get; } = new Config("ALPHA_8");
        }

        public enum CompressFormat { Jpeg = 0, Png = 1, Webp = 2 }

        Bitmap(int width, int height, Config config) { Width = width; Height = height; config_ = config; }
        public int Width { get; }
        public int Height { get; }
        readonly Config config_;
        public Config GetConfig() => config_;
        public bool IsRecycled { get; private set; }
        /// <summary>
        /// The byte count assumes four bytes per pixel for every config, while Android uses two for
        /// RGB_565 and one for ALPHA_8.
        /// </summary>
        public int ByteCount => Width * Height * 4;
        /// <summary>The encoded image this bitmap was decoded from, if any.</summary>
        internal byte[] Encoded { get; set; }
        /// <summary>
        /// Width and height are not checked, where Android throws for values of zero or below.
        /// </summary>
        public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap(width, height, config);
        public static Bitmap CreateBitmap(Bitmap source) => new Bitmap(source.Width, source.Height, source.GetConfig()) { Encoded = source.Encoded };
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height) => new Bitmap(width, height, source.GetConfig());
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter) => new Bitmap(width, height, source.GetConfig());
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) => new Bitmap(dstWidth, dstHeight, src.GetConfig());
        public Bitmap Copy(Config config, bool isMutable) => new Bitmap(Width, Height, config) { Encoded = Encoded };
        public void Recycle() => IsRecycled = true;
        /// <summary>
        /// Format and quality are ignored. The stored encoded bytes are written as they are, so a
        /// bitmap created rather than decoded writes nothing.
        /// </summary>
        public bool Compress(CompressFormat format, int quality, System.IO.Stream stream)
        {
            var bytes = Encoded ?? new byte[0];
            stream.Write(bytes, 0, bytes.Length);
            return true;
        }
        /// <summary>
        /// This stub ignores the color and changes nothing, unlike Android, which fills every pixel
        /// with it.
        /// </summary>
        public void EraseColor(int color) { }
        /// <summary>Pixels as ARGB ints (a decoded image's pixels are not kept here: they read as transparent).</summary>
        public void GetPixels(int[] pixels, int offset, int stride, int x, int y, int width, int height) => System.Array.Clear(pixels, offset, System.Math.Min(pixels.Length - offset, width * height));
    }

    public static class BitmapFactory
    {
        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds;
            public int InSampleSize = 1;
            public int OutWidth;
            public int OutHeight;
            public Bitmap.Config InPreferredConfig;
            public bool InMutable;
        }

        /// <summary>Reads the size from a PNG, JPEG or GIF header; other data gives a 1x1 bitmap.</summary>
        static Bitmap Decode(byte[] data, Options opts)
        {
            if (data == null || data.Length == 0) return null;
            int w = 1, h = 1;
            if (data.Length > 24 && data[0] == 0x89 && data[1] == 'P') { w = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19]; h = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23]; }
            else if (data.Length > 10 && data[0] == 'G' && data[1] == 'I') { w = data[6] | data[7] << 8; h = data[8] | data[9] << 8; }
            else if (data.Length > 4 && data[0] == 0xFF && data[1] == 0xD8)
                for (int i = 2; i + 9 < data.Length;)
                {
                    if (data[i] != 0xFF) break;
                    int marker = data[i + 1], len = data[i + 2] << 8 | data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xC3) { h = data[i + 5] << 8 | data[i + 6]; w = data[i + 7] << 8 | data[i + 8]; break; }
                    i += 2 + len;
                }
            // The sample size divides the size directly, so 3 turns a width of 300 into 100.
            // Android rounds the sample size down to a power of two, giving 150.
            var sample = Math.Max(1, opts?.InSampleSize ?? 1);
            if (opts != null) { opts.OutWidth = w / sample; opts.OutHeight = h / sample; if (opts.InJustDecodeBounds) return null; }
            var bitmap = Bitmap.CreateBitmap(Math.Max(1, w / sample), Math.Max(1, h / sample), opts?.InPreferredConfig ?? Bitmap.Config.Argb8888);
            bitmap.Encoded = data;
            return bitmap;
        }
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length) => DecodeByteArray(data, offset, length, null);
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts) { var copy = new byte[length]; Array.Copy(data, offset, copy, 0, length); return Decode(copy, opts); }
        public static Bitmap DecodeStream(System.IO.Stream stream) { using var ms = new System.IO.MemoryStream(); stream.CopyTo(ms); return Decode(ms.ToArray(), null); }
        public static Bitmap DecodeFile(string pathName) => System.IO.File.Exists(pathName) ? Decode(System.IO.File.ReadAllBytes(pathName), null) : null;
        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id) => DecodeResource(res, id, null);
        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id, Options opts)
        {
            var stream = Android.Content.Res.ResourceTable.Open(id, out _);
            // A missing resource yields a 1x1 bitmap here, where Android's decodeResource gives
            // null.
            if (stream == null) return Decode(new byte[] { 0 }, opts);
            using (stream) { using var ms = new System.IO.MemoryStream(); stream.CopyTo(ms); return Decode(ms.ToArray(), opts); }
        }
        public static System.Threading.Tasks.Task<Bitmap> DecodeResourceAsync(Android.Content.Res.Resources res, int id) => System.Threading.Tasks.Task.Run(() => DecodeResource(res, id));
        public static System.Threading.Tasks.Task<Bitmap> DecodeByteArrayAsync(byte[] data, int offset, int length) => System.Threading.Tasks.Task.Run(() => DecodeByteArray(data, offset, length));
    }
}
