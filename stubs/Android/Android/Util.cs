// Stand-in for Android: Android.Util (attribute sets, display metrics, TypedValue, Log).
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.Runtime;

namespace Android.Util
{
    public interface IAttributeSet : IJavaObject
    {
        int AttributeCount { get; }
        int StyleAttribute { get; }
        string IdAttribute { get; }
        string ClassAttribute { get; }
        string GetAttributeName(int index);
        string GetAttributeValue(int index);
        string GetAttributeValue(string namespaceUri, string name);
        int GetAttributeResourceValue(string namespaceUri, string attribute, int defaultValue);
        int GetAttributeIntValue(string namespaceUri, string attribute, int defaultValue);
        bool GetAttributeBooleanValue(string namespaceUri, string attribute, bool defaultValue);
        float GetAttributeFloatValue(string namespaceUri, string attribute, float defaultValue);
    }

    /// <summary>The attributes of one layout XML element.</summary>
    sealed class XmlAttributeSet : Java.Lang.Object, IAttributeSet
    {
        readonly List<(string ns, string name, string value)> items = new List<(string, string, string)>();
        public void Add(string ns, string name, string value) => items.Add((ns, name, value));

        public int AttributeCount => items.Count;
        public int StyleAttribute => Android.Content.Res.ResourceTable.IdOf(Find(null, "style"));
        public string IdAttribute => Find(null, "id");
        public string ClassAttribute => Find(null, "class");
        public string GetAttributeName(int index) => items[index].name;
        public string GetAttributeValue(int index) => items[index].value;
        public string GetAttributeValue(string namespaceUri, string name) => Find(namespaceUri, name);

        internal string Find(string ns, string name)
        {
            foreach (var item in items)
                if (item.name == name && (ns == null || item.ns == ns)) return item.value;
            return null;
        }
        internal string this[string name] => Find(null, name);

        public int GetAttributeResourceValue(string namespaceUri, string attribute, int defaultValue)
        {
            var id = Android.Content.Res.ResourceTable.IdOf(Find(namespaceUri, attribute));
            return id != 0 ? id : defaultValue;
        }
        public int GetAttributeIntValue(string namespaceUri, string attribute, int defaultValue) =>
            int.TryParse(Android.Content.Res.ResourceTable.Resolve(Find(namespaceUri, attribute)), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : defaultValue;
        public bool GetAttributeBooleanValue(string namespaceUri, string attribute, bool defaultValue) =>
            bool.TryParse(Android.Content.Res.ResourceTable.Resolve(Find(namespaceUri, attribute)), out var v) ? v : defaultValue;
        public float GetAttributeFloatValue(string namespaceUri, string attribute, float defaultValue) =>
            float.TryParse(Android.Content.Res.ResourceTable.Resolve(Find(namespaceUri, attribute)), NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : defaultValue;
    }

    public class AndroidException : Java.Lang.Exception
    {
        public AndroidException() { }
        public AndroidException(string message) : base(message) { }
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public const int DensityDefault = 160;
        /// <summary>
        /// These defaults describe a fixed 1080x2340 screen at 3x density. In Android, a newly
        /// constructed DisplayMetrics holds zeros until the system fills it in.
        /// </summary>
        public float Density { get; set; } = 3f;
        public DisplayMetricsDensity DensityDpi { get; set; } = DisplayMetricsDensity.Xxhigh;
        public float ScaledDensity { get; set; } = 3f;
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 2340;
        public float Xdpi { get; set; } = 480f;
        public float Ydpi { get; set; } = 480f;
    }

    public enum DisplayMetricsDensity { Low = 120, Medium = 160, Tv = 213, High = 240, Xhigh = 320, Xxhigh = 480, Xxxhigh = 640 }

    public enum ComplexUnitType { Px = 0, Dip = 1, Dp = 1, Sp = 2, Pt = 3, In = 4, Mm = 5 }

    public class TypedValue : Java.Lang.Object
    {
        public int Data;
        public int ResourceId;
        public int Type;
        public float FloatValue;
        public float Float => FloatValue;
        public float GetFloat() => FloatValue;
        public ComplexUnitType ComplexUnit => (ComplexUnitType)(Data & 0xf);

        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics) => unit switch
        {
            ComplexUnitType.Dip => value * metrics.Density,
            ComplexUnitType.Sp => value * metrics.ScaledDensity,
            ComplexUnitType.Pt => value * metrics.Xdpi / 72f,
            ComplexUnitType.In => value * metrics.Xdpi,
            ComplexUnitType.Mm => value * metrics.Xdpi / 25.4f,
            _ => value,
        };
    }

    public enum LogPriority { Verbose = 2, Debug = 3, Info = 4, Warn = 5, Error = 6, Assert = 7 }

    /// <summary>Android's log: written to the standard error of the run.</summary>
    public static class Log
    {
        /// <summary>
        /// Lines go to standard error with a level letter and tag, and 0 is always returned.
        /// Android writes to logcat and returns the number of bytes written.
        /// </summary>
        static int Write(string level, string tag, string msg) { Console.Error.WriteLine($"{level}/{tag}: {msg}"); return 0; }
        public static int Verbose(string tag, string msg) => Write("V", tag, msg);
        public static int Debug(string tag, string msg) => Write("D", tag, msg);
        public static int Info(string tag, string msg) => Write("I", tag, msg);
        public static int Warn(string tag, string msg) => Write("W", tag, msg);
        public static int Error(string tag, string msg) => Write("E", tag, msg);
        public static int Error(string tag, string msg, Java.Lang.Throwable tr) => Write("E", tag, msg + " " + tr);
        public static int Wtf(string tag, string msg) => Write("A", tag, msg);
        public static int WriteLine(LogPriority priority, string tag, string msg) => Write(priority.ToString().Substring(0, 1), tag, msg);
        public static string GetStackTraceString(Java.Lang.Throwable tr) => tr?.ToString() ?? "";
    }
}
