// Stand-in for Android: the resource table, read from the loaded assemblies' _Microsoft.Android.Resource.Designer constants and embedded Resources/ files.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Android.Content.Res
{
    static class ResourceTable
    {
        internal sealed class Entry
        {
            public Assembly Assembly;
            public string Kind;
            public string Name;
        }

        static readonly object gate = new object();
        static int seen = -1;
        static Dictionary<int, Entry> byId = new Dictionary<int, Entry>();
        static Dictionary<string, int> byName = new Dictionary<string, int>();
        static Dictionary<string, string> values = new Dictionary<string, string>();
        static Dictionary<string, string[]> arrays = new Dictionary<string, string[]>();
        static Dictionary<string, Assembly> files = new Dictionary<string, Assembly>(StringComparer.OrdinalIgnoreCase);

        static string KindOf(string className) => className switch
        {
            "Attribute" => "attr",
            "Animation" => "anim",
            "Dimension" => "dimen",
            "Boolean" => "bool",
            _ => className.ToLowerInvariant(),
        };

        static void Refresh()
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            lock (gate)
            {
                if (assemblies.Length == seen) return;
                seen = assemblies.Length;
                var ids = new Dictionary<int, Entry>();
                var names = new Dictionary<string, int>();
                var vals = new Dictionary<string, string>();
                var arrs = new Dictionary<string, string[]>();
                var fs = new Dictionary<string, Assembly>(StringComparer.OrdinalIgnoreCase);
                foreach (var assembly in assemblies)
                {
                    if (assembly.IsDynamic) continue;
                    var constants = assembly.GetType("_Microsoft.Android.Resource.Designer.ResourceConstant", false);
                    if (constants != null)
                        foreach (var nested in constants.GetNestedTypes())
                        {
                            var kind = KindOf(nested.Name);
                            foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
                            {
                                if (field.FieldType != typeof(int)) continue;
                                var id = (int)field.GetValue(null);
                                if (kind != "styleable") ids.TryAdd(id, new Entry { Assembly = assembly, Kind = kind, Name = field.Name });
                                names.TryAdd(kind + "/" + field.Name, id);
                            }
                        }
                    string[] resources;
                    try { resources = assembly.GetManifestResourceNames(); } catch { continue; }
                    foreach (var name in resources.Where(n => n.StartsWith("Resources/", StringComparison.Ordinal)))
                    {
                        fs.TryAdd(name, assembly);
                        // Only unqualified Resources/values/ files are read, so values in folders
                        // such as values-night or values-fr are never used, whereas Android picks
                        // the values folder that best matches the device configuration.
                        if (name.StartsWith("Resources/values/", StringComparison.Ordinal) && name.EndsWith(".xml", StringComparison.Ordinal))
                            ReadValues(assembly, name, vals, arrs);
                    }
                }
                byId = ids; byName = names; values = vals; arrays = arrs; files = fs;
            }
        }

        static void ReadValues(Assembly assembly, string name, Dictionary<string, string> vals, Dictionary<string, string[]> arrs)
        {
            XDocument doc;
            try { using var stream = assembly.GetManifestResourceStream(name); doc = XDocument.Load(stream); } catch { return; }
            foreach (var e in doc.Root?.Elements() ?? Enumerable.Empty<XElement>())
            {
                var key = (string)e.Attribute("name");
                if (key == null) continue;
                var kind = e.Name.LocalName == "item" ? (string)e.Attribute("type") : e.Name.LocalName;
                if (kind == "string-array" || kind == "integer-array" || kind == "array")
                    arrs.TryAdd("array/" + key, e.Elements("item").Select(i => Unescape(i.Value)).ToArray());
                else if (kind == "style")
                {
                    var style = key.Replace('.', '_');
                    var parent = (string)e.Attribute("parent") ?? (key.Contains('.') ? key.Substring(0, key.LastIndexOf('.')) : null);
                    if (parent != null) vals.TryAdd("styleparent/" + style, parent.Split('/').Last().Replace('.', '_'));
                    foreach (var item in e.Elements("item"))
                        vals.TryAdd("styleitem/" + style + "/" + ((string)item.Attribute("name")).Split(':').Last(), item.Value.Trim());
                }
                else if (kind == "string" || kind == "color" || kind == "dimen" || kind == "integer" || kind == "bool" || kind == "fraction")
                    vals.TryAdd(kind + "/" + key.Replace('.', '_'), kind == "string" ? Unescape(string.Concat(e.Nodes().Select(n => n is XElement x ? x.Value : n.ToString()))) : e.Value.Trim());
            }
        }

        static string Unescape(string s)
        {
            s = s.Trim();
            if (s.Length >= 2 && s[0] == '"' && s[^1] == '"') s = s.Substring(1, s.Length - 2);
            return s.Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\t", "\t");
        }

        /// <summary>An attribute's value in a style or the styles it inherits from; null when none sets it.</summary>
        internal static string StyleItem(int styleId, string attribute)
        {
            var style = Find(styleId)?.Name;
            lock (gate)
                for (var depth = 0; style != null && depth < 16; depth++)
                {
                    if (values.TryGetValue("styleitem/" + style + "/" + attribute, out var value)) return value;
                    values.TryGetValue("styleparent/" + style, out style);
                }
            return null;
        }

        internal static Entry Find(int id)
        {
            Refresh();
            lock (gate) return byId.TryGetValue(id, out var e) ? e : null;
        }

        internal static int GetId(string kind, string name)
        {
            Refresh();
            lock (gate) return byName.TryGetValue(kind + "/" + name.Replace('.', '_'), out var id) ? id : 0;
        }

        /// <summary>The id of "@+id/x", "@id/x", "@string/x" ...; 0 if unknown.</summary>
        internal static int IdOf(string reference)
        {
            if (string.IsNullOrEmpty(reference) || reference[0] != '@' && reference[0] != '?') return 0;
            var r = reference.Substring(1).TrimStart('+');
            var slash = r.IndexOf('/');
            if (slash < 0) return 0;
            var kind = r.Substring(0, slash);
            if (kind.Contains(':')) return kind.StartsWith("android:") ? Android.Resource.Lookup(kind.Substring(8), r.Substring(slash + 1)) : 0;
            return GetId(kind, r.Substring(slash + 1));
        }

        internal static string Value(string kind, string name)
        {
            Refresh();
            lock (gate) return values.TryGetValue(kind + "/" + name.Replace('.', '_'), out var v) ? v : null;
        }

        internal static string Value(int id)
        {
            var e = Find(id);
            return e == null ? null : Resolve(Value(e.Kind, e.Name));
        }

        internal static string[] Array(int id)
        {
            var e = Find(id);
            if (e == null) return null;
            lock (gate) return arrays.TryGetValue("array/" + e.Name, out var a) ? a.Select(Resolve).ToArray() : null;
        }

        /// <summary>Resolves "@string/x", "@color/x", "@dimen/x" ... to the value text; other text is returned as is.</summary>
        internal static string Resolve(string text)
        {
            for (int depth = 0; depth < 8 && text != null && text.StartsWith("@") && !text.StartsWith("@+") && text.Contains('/'); depth++)
            {
                var r = text.Substring(1);
                var slash = r.IndexOf('/');
                var kind = r.Substring(0, slash);
                if (kind.Contains(':')) return text;
                var v = Value(kind, r.Substring(slash + 1));
                if (v == null) return text;
                text = v;
            }
            return text;
        }

        /// <summary>The app's embedded AndroidManifest.xml (null if none is embedded).</summary>
        internal static XDocument Manifest
        {
            get
            {
                Refresh();
                Assembly assembly;
                lock (gate) if (!files.TryGetValue("Resources/AndroidManifest.xml", out assembly)) return null;
                try { using var stream = assembly.GetManifestResourceStream("Resources/AndroidManifest.xml"); return XDocument.Load(stream); }
                catch { return null; }
            }
        }
        internal static string ManifestPackage => (string)Manifest?.Root?.Attribute("package");
        internal static string ManifestLabel => Resolve((string)Manifest?.Root?.Element("application")?.Attribute(XName.Get("label", "http://schemas.android.com/apk/res/android")));

        internal static Stream Open(int id, out string name)
        {
            var e = Find(id);
            name = null;
            if (e == null) return null;
            return Open(e.Kind, e.Name, out name);
        }

        /// <summary>
        /// When no unqualified file matches, the first qualified folder that holds a same-named
        /// .xml file is taken, not the one Android would choose for the current configuration.
        /// </summary>
        internal static Stream Open(string kind, string resourceName, out string name)
        {
            Refresh();
            lock (gate)
            {
                var prefix = "Resources/" + kind + "/" + resourceName + ".";
                var file = files.Keys.FirstOrDefault(k => k.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                    ?? files.Keys.FirstOrDefault(k => k.StartsWith("Resources/" + kind + "-", StringComparison.OrdinalIgnoreCase) && k.EndsWith("/" + resourceName + ".xml", StringComparison.OrdinalIgnoreCase));
                name = file;
                return file == null ? null : files[file].GetManifestResourceStream(file);
            }
        }

        internal static int ParseColor(string text)
        {
            text = Resolve(text)?.Trim();
            if (string.IsNullOrEmpty(text) || text[0] != '#') return 0;
            var hex = text.Substring(1);
            if (hex.Length == 3 || hex.Length == 4) hex = string.Concat(hex.Select(c => new string(c, 2)));
            if (hex.Length == 6) hex = "FF" + hex;
            return uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var v) ? unchecked((int)v) : 0;
        }

        internal static float ParseDimension(string text, Android.Util.DisplayMetrics metrics)
        {
            text = Resolve(text)?.Trim();
            if (string.IsNullOrEmpty(text)) return 0;
            int i = text.Length;
            while (i > 0 && char.IsLetter(text[i - 1])) i--;
            if (!float.TryParse(text.Substring(0, i), NumberStyles.Float, CultureInfo.InvariantCulture, out var v)) return 0;
            return text.Substring(i) switch
            {
                "dp" or "dip" => v * metrics.Density,
                "sp" => v * metrics.ScaledDensity,
                "pt" => v * metrics.Xdpi / 72f,
                "in" => v * metrics.Xdpi,
                "mm" => v * metrics.Xdpi / 25.4f,
                _ => v,
            };
        }
    }
}
