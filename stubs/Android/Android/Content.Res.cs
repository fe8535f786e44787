// Stand-in for Android: Android.Content.Res (Resources, Theme, TypedArray, Configuration, assets).
using System;
using System.Globalization;
using System.IO;
using Path = System.IO.Path;
using System.Linq;
using System.Text.RegularExpressions;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;

namespace Android.Content.Res
{
    public class Configuration : Java.Lang.Object
    {
        public Java.Util.Locale Locale { get; set; } = Java.Util.Locale.Default;
        public Android.Content.PM.ScreenOrientation Orientation { get; set; } = Android.Content.PM.ScreenOrientation.Portrait;
        public float FontScale { get; set; } = 1f;
        public UiMode UiMode { get; set; } = UiMode.NightNo;
        public int ScreenWidthDp { get; set; } = 360;
        public int ScreenHeightDp { get; set; } = 780;
        public int DensityDpi { get; set; } = 480;
        public Android.Views.LayoutDirection LayoutDirection { get; set; } = Android.Views.LayoutDirection.Ltr;
        public void SetLocale(Java.Util.Locale locale) => Locale = locale;
    }

    [Flags]
    public enum UiMode { NightUndefined = 0, NightNo = 16, NightYes = 32, NightMask = 48 }

    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources Instance = new Resources();
        public static Resources System => Instance;

        public class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException() { }
            public NotFoundException(string message) : base(message) { }
        }

        public class Theme : Java.Lang.Object
        {
            /// <summary>
            /// Does nothing, so the theme never gains the style's attributes as it would on
            /// Android.
            /// </summary>
            public void ApplyStyle(int resId, bool force) { }
            /// <summary>
            /// Never resolves anything: it copies the id into ResourceId and Data and returns
            /// false, where Android looks the attribute up in the theme and returns true when it is
            /// found.
            /// </summary>
            public bool ResolveAttribute(int resid, TypedValue outValue, bool resolveRefs) { outValue.ResourceId = resid; outValue.Data = resid; return false; }
            public TypedArray ObtainStyledAttributes(int[] attrs) => new TypedArray(null, null, attrs);
            /// <summary>
            /// The theme and defStyleAttr are not consulted, so values come only from the attribute
            /// set and defStyleRes; Android also falls back to the style attribute and the theme.
            /// </summary>
            public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes) => new TypedArray(null, set, attrs, defStyleRes);
        }

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();
        public Configuration Configuration { get; } = new Configuration();
        public Theme NewTheme() => new Theme();

        static string Must(int id, string kind) => ResourceTable.Value(id) ?? throw new NotFoundException("String resource ID #0x" + id.ToString("x") + " (" + kind + ")");

        public string GetString(int id) => Must(id, "string");
        public string GetString(int id, params Java.Lang.Object[] formatArgs) => JavaFormat(GetString(id), formatArgs);
        public Java.Lang.ICharSequence GetText(int id) => new Java.Lang.String(GetString(id));
        public string[] GetStringArray(int id) => ResourceTable.Array(id) ?? throw new NotFoundException("Array resource ID #0x" + id.ToString("x"));
        public int GetInteger(int id) => int.Parse(Must(id, "integer"), CultureInfo.InvariantCulture);
        public bool GetBoolean(int id) => bool.Parse(Must(id, "bool"));
        public Color GetColor(int id) => new Color(ResourceTable.ParseColor(Must(id, "color")));
        public Color GetColor(int id, Theme theme) => GetColor(id);
        public ColorStateList GetColorStateList(int id) => ColorStateList.ValueOf(GetColor(id));
        public float GetDimension(int id) => ResourceTable.ParseDimension(Must(id, "dimen"), DisplayMetrics);
        public int GetDimensionPixelSize(int id) { var v = GetDimension(id); var r = (int)(v + 0.5f); return r == 0 && v > 0 ? 1 : r; }
        public int GetDimensionPixelOffset(int id) => (int)GetDimension(id);
        public Drawable GetDrawable(int id) => Drawable.FromResource(id);
        public Drawable GetDrawable(int id, Theme theme) => Drawable.FromResource(id);
        public void GetValue(int id, TypedValue outValue, bool resolveRefs)
        {
            outValue.ResourceId = id;
            var text = ResourceTable.Value(id) ?? "";
            if (float.TryParse(Regex.Replace(text, "[a-z]+$", ""), NumberStyles.Float, CultureInfo.InvariantCulture, out var f)) outValue.Data = BitConverter.SingleToInt32Bits(f);
            outValue.FloatValue = f;
        }
        public string GetResourceEntryName(int id) => ResourceTable.Find(id)?.Name ?? throw new NotFoundException("Unable to find resource ID #0x" + id.ToString("x"));
        public string GetResourceName(int id) { var e = ResourceTable.Find(id) ?? throw new NotFoundException("Unable to find resource ID #0x" + id.ToString("x")); return "com.gandalf.droid:" + e.Kind + "/" + e.Name; }
        /// <summary>
        /// An unknown id gives null here, where Android throws NotFoundException.
        /// </summary>
        public string GetResourceTypeName(int id) => ResourceTable.Find(id)?.Kind;
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            if (name.Contains('/')) { defType = name.Substring(0, name.IndexOf('/')).Split(':').Last(); name = name.Substring(name.IndexOf('/') + 1); }
            return ResourceTable.GetId(defType, name);
        }
        public Stream OpenRawResource(int id) => ResourceTable.Open(id, out _) ?? throw new NotFoundException("Raw resource ID #0x" + id.ToString("x"));

        /// <summary>Formats as Java's String.format for the %s / %d / %f / %1$s forms resources use.</summary>
        internal static string JavaFormat(string format, Java.Lang.Object[] args)
        {
            int next = 0;
            return Regex.Replace(format, @"%(?:(\d+)\$)?([-#+ 0,(]*)(\d+)?(?:\.(\d+))?([sSdfxX%n])", m =>
            {
                var conv = m.Groups[5].Value;
                if (conv == "%") return "%";
                if (conv == "n") return "\n";
                int index = m.Groups[1].Success ? int.Parse(m.Groups[1].Value) - 1 : next++;
                // A missing argument becomes null, so %s prints null and %d prints 0, where Java
                // throws MissingFormatArgumentException; widths and every flag but ',' are also
                // ignored.
                var arg = index < args.Length ? Java.Lang.Object.Unwrap(args[index]) : null;
                return conv switch
                {
                    "d" => Convert.ToInt64(arg, CultureInfo.CurrentCulture).ToString(m.Groups[2].Value.Contains(',') ? "N0" : "D", CultureInfo.CurrentCulture),
                    "f" => Convert.ToDouble(arg, CultureInfo.CurrentCulture).ToString("F" + (m.Groups[4].Success ? m.Groups[4].Value : "6"), CultureInfo.CurrentCulture),
                    "x" => Convert.ToInt64(arg, CultureInfo.CurrentCulture).ToString("x"),
                    "X" => Convert.ToInt64(arg, CultureInfo.CurrentCulture).ToString("X"),
                    "S" => arg?.ToString().ToUpperInvariant() ?? "NULL",
                    _ => arg?.ToString() ?? "null",
                };
            });
        }
    }

    /// <summary>Styled attributes: the values an element's attributes give for the requested attribute ids.</summary>
    public class TypedArray : Java.Lang.Object
    {
        readonly Context context;
        readonly string[] values;

        /// <summary>Each attribute's value from the set, else from the default style (defStyleRes) and its parents.</summary>
        internal TypedArray(Context context, IAttributeSet set, int[] attrs, int defStyleRes = 0)
        {
            this.context = context;
            attrs ??= new int[0];
            values = new string[attrs.Length];
            for (int i = 0; i < attrs.Length; i++)
            {
                var name = ResourceTable.Find(attrs[i])?.Name ?? Android.Resource.NameOf(attrs[i]);
                if (name == null) continue;
                for (int j = 0; j < (set?.AttributeCount ?? 0); j++)
                    if (set.GetAttributeName(j) == name) { values[i] = set.GetAttributeValue(j); break; }
                if (values[i] == null && defStyleRes != 0) values[i] = ResourceTable.StyleItem(defStyleRes, name);
            }
        }

        DisplayMetrics Metrics => (context?.Resources ?? Resources.Instance).DisplayMetrics;
        string Raw(int index) => index >= 0 && index < values.Length ? values[index] : null;
        string Value(int index) => ResourceTable.Resolve(Raw(index));

        public int Length() => values.Length;
        public int IndexCount => values.Count(v => v != null);
        public bool HasValue(int index) => Raw(index) != null;
        public string GetString(int index) => Value(index);
        public Java.Lang.ICharSequence GetText(int index) => Value(index) == null ? null : new Java.Lang.String(Value(index));
        public bool GetBoolean(int index, bool defValue) => bool.TryParse(Value(index), out var v) ? v : defValue;
        public int GetInt(int index, int defValue) => int.TryParse(Value(index), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : defValue;
        public int GetInteger(int index, int defValue) => GetInt(index, defValue);
        public float GetFloat(int index, float defValue) => float.TryParse(Value(index), NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : defValue;
        public Color GetColor(int index, int defValue) { var v = Value(index); return new Color(v != null && v.StartsWith("#") ? ResourceTable.ParseColor(v) : defValue); }
        public Color GetColor(int index, Color defValue) => GetColor(index, defValue.ToArgb());
        public ColorStateList GetColorStateList(int index) => HasValue(index) ? ColorStateList.ValueOf(GetColor(index, 0)) : null;
        public float GetDimension(int index, float defValue) => HasValue(index) ? ResourceTable.ParseDimension(Raw(index), Metrics) : defValue;
        /// <summary>
        /// Rounds without Android's rule that a positive size below half a pixel still gives 1, a
        /// rule that Resources.GetDimensionPixelSize above does keep.
        /// </summary>
        public int GetDimensionPixelSize(int index, int defValue) => HasValue(index) ? (int)(GetDimension(index, 0) + 0.5f) : defValue;
        public int GetDimensionPixelOffset(int index, int defValue) => HasValue(index) ? (int)GetDimension(index, 0) : defValue;
        public int GetLayoutDimension(int index, int defValue) => HasValue(index) ? Android.Views.ViewGroup.LayoutParams.Size(Raw(index), Metrics) : defValue;
        public int GetResourceId(int index, int defValue) { var id = ResourceTable.IdOf(Raw(index)); return id != 0 ? id : defValue; }
        public Drawable GetDrawable(int index)
        {
            var raw = Raw(index);
            if (raw == null) return null;
            var v = Value(index);
            return v.StartsWith("#") ? new ColorDrawable(new Color(ResourceTable.ParseColor(v))) : Drawable.FromResource(ResourceTable.IdOf(raw));
        }
        public int GetIndex(int at) => Enumerable.Range(0, values.Length).Where(i => values[i] != null).ElementAt(at);
        public void Recycle() { }
    }

    public class AssetManager : Java.Lang.Object
    {
        internal static readonly AssetManager Instance = new AssetManager();
        /// <summary>Assets are the files under an "Assets" folder beside the app.</summary>
        static string Root => Path.Combine(AppContext.BaseDirectory, "Assets");
        public Stream Open(string fileName) => File.OpenRead(Path.Combine(Root, fileName));
        public AssetFileDescriptor OpenFd(string fileName)
        {
            var path = Path.Combine(Root, fileName);
            if (!File.Exists(path)) throw new Java.IO.FileNotFoundException(fileName);
            return new AssetFileDescriptor(path, new FileInfo(path).Length);
        }
        public string[] List(string path) { var dir = Path.Combine(Root, path); return Directory.Exists(dir) ? Directory.GetFileSystemEntries(dir).Select(Path.GetFileName).ToArray() : new string[0]; }
    }

    public sealed class AssetFileDescriptor : Java.Lang.Object
    {
        internal AssetFileDescriptor(string path, long length) { FileDescriptor = new Java.IO.FileDescriptor(path); Length = length; }
        public Java.IO.FileDescriptor FileDescriptor { get; }
        public long StartOffset => 0;
        public long Length { get; }
        public long DeclaredLength => Length;
        public Stream CreateInputStream() => File.OpenRead(FileDescriptor.Path);
        public void Close() { }
    }

    public class ColorStateList : Java.Lang.Object
    {
        readonly int[][] states;
        readonly int[] colors;
        public ColorStateList(int[][] states, int[] colors) { this.states = states; this.colors = colors; }
        public static ColorStateList ValueOf(Color color) => new ColorStateList(new[] { new int[0] }, new[] { color.ToArgb() });
        public int DefaultColor => colors.Length > 0 ? colors[colors.Length - 1] : 0;
        public int GetColorForState(int[] stateSet, int defaultColor)
        {
            for (int i = 0; i < states.Length; i++)
                if (states[i].All(s => s >= 0 ? stateSet != null && stateSet.Contains(s) : stateSet == null || !stateSet.Contains(-s))) return colors[i];
            return defaultColor;
        }
    }
}
