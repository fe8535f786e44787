// Stand-in for Android: Android.Graphics (colors, geometry, paint; a canvas that accepts drawing calls).
using System;
using System.Globalization;
using Android.Runtime;

namespace Android.Graphics
{
    public struct Color : IEquatable<Color>
    {
        int argb;
        public Color(int argb) { this.argb = argb; }
        public Color(int r, int g, int b) : this(r, g, b, 255) { }
        public Color(int r, int g, int b, int a) { argb = (a & 0xff) << 24 | (r & 0xff) << 16 | (g & 0xff) << 8 | (b & 0xff); }

        public byte A { get => (byte)(argb >> 24); set => argb = (argb & 0x00ffffff) | value << 24; }
        public byte R { get => (byte)(argb >> 16); set => argb = (int)((argb & 0xff00ffff) | (uint)value << 16); }
        public byte G { get => (byte)(argb >> 8); set => argb = (int)((argb & 0xffff00ff) | (uint)value << 8); }
        public byte B { get => (byte)argb; set => argb = (int)((argb & 0xffffff00) | value); }
        public float GetBrightness() => System.Drawing.Color.FromArgb(argb).GetBrightness();
        public float GetHue() => System.Drawing.Color.FromArgb(argb).GetHue();
        public float GetSaturation() => System.Drawing.Color.FromArgb(argb).GetSaturation();
        public int ToArgb() => argb;

        public static Color Argb(int a, int r, int g, int b) => new Color(r, g, b, a);
        public static Color Rgb(int r, int g, int b) => new Color(r, g, b);
        public static Color FromArgb(int argb) => new Color(argb);
        public static Color ParseColor(string colorString) => new Color(Android.Content.Res.ResourceTable.ParseColor(colorString) is var v && (v != 0 || colorString.Trim() == "#00000000") ? v : throw new ArgumentException("Unknown color " + colorString));
        public static int GetAlphaComponent(int color) => (color >> 24) & 0xff;
        public static int GetRedComponent(int color) => (color >> 16) & 0xff;
        public static int GetGreenComponent(int color) => (color >> 8) & 0xff;
        public static int GetBlueComponent(int color) => color & 0xff;

        public static implicit operator int(Color c) => c.argb;
        public static bool operator ==(Color a, Color b) => a.argb == b.argb;
        public static bool operator !=(Color a, Color b) => a.argb != b.argb;
        public bool Equals(Color other) => argb == other.argb;
        public override bool Equals(object obj) => obj is Color c && c.argb == argb;
        public override int GetHashCode() => argb;
        public override string ToString() => "#" + argb.ToString("X8", CultureInfo.InvariantCulture);

        public static Color Transparent => new Color(0);
        public static Color Black => new Color(unchecked((int)0xFF000000));
        public static Color White => new Color(unchecked((int)0xFFFFFFFF));
        public static Color Gray => new Color(unchecked((int)0xFF888888));
        public static Color DarkGray => new Color(unchecked((int)0xFF444444));
        public static Color LightGray => new Color(unchecked((int)0xFFCCCCCC));
        public static Color Red => new Color(unchecked((int)0xFFFF0000));
        public static Color Green => new Color(unchecked((int)0xFF00FF00));
        public static Color Blue => new Color(unchecked((int)0xFF0000FF));
        public static Color Yellow => new Color(unchecked((int)0xFFFFFF00));
        public static Color AliceBlue => new Color(unchecked((int)0xFFF0F8FF));
    }

    public enum Format { Unknown = 0, Opaque = -1, Transparent = -2, Translucent = -3, Rgba8888 = 1 }

    public class Point : Java.Lang.Object
    {
        public int X;
        public int Y;
        public Point() { }
        public Point(int x, int y) { X = x; Y = y; }
    }

    public class PointF : Java.Lang.Object
    {
        public float X;
        public float Y;
        public PointF() { }
        public PointF(float x, float y) { X = x; Y = y; }
    }

    public class Rect : Java.Lang.Object
    {
        public int Left, Top, Right, Bottom;
        public Rect() { }
        public Rect(int left, int top, int right, int bottom) { Set(left, top, right, bottom); }
        public Rect(Rect r) : this(r.Left, r.Top, r.Right, r.Bottom) { }
        public void Set(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public int Width() => Right - Left;
        public int Height() => Bottom - Top;
        public bool IsEmpty => Left >= Right || Top >= Bottom;
        /// <summary>
        /// Integer division rounds toward zero here; Android shifts right, which rounds down: Left
        /// -3, Right 0 gives -1 here and -2 on Android.
        /// </summary>
        public int CenterX() => (Left + Right) / 2;
        public int CenterY() => (Top + Bottom) / 2;
        public float ExactCenterX() => (Left + Right) * 0.5f;
        public float ExactCenterY() => (Top + Bottom) * 0.5f;
        public bool Contains(int x, int y) => x >= Left && x < Right && y >= Top && y < Bottom;
        public void Offset(int dx, int dy) { Left += dx; Right += dx; Top += dy; Bottom += dy; }
        public void Inset(int dx, int dy) { Left += dx; Right -= dx; Top += dy; Bottom -= dy; }
    }

    public class RectF : Java.Lang.Object
    {
        public float Left, Top, Right, Bottom;
        public RectF() { }
        public RectF(float left, float top, float right, float bottom) { Set(left, top, right, bottom); }
        public RectF(Rect r) : this(r.Left, r.Top, r.Right, r.Bottom) { }
        public void Set(float left, float top, float right, float bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public float Width() => Right - Left;
        public float Height() => Bottom - Top;
        public float CenterX() => (Left + Right) / 2;
        public float CenterY() => (Top + Bottom) / 2;
        public bool Contains(float x, float y) => x >= Left && x < Right && y >= Top && y < Bottom;
        public void Inset(float dx, float dy) { Left += dx; Right -= dx; Top += dy; Bottom -= dy; }
    }
}
