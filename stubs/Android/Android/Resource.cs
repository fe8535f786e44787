// Stand-in for Android: Android.Resource (the framework's resource ids the code uses).
using System;
using System.Linq;
using System.Reflection;

namespace Android
{
    public partial class Resource
    {
        /// <summary>
        /// Only a few of the framework's attribute ids are listed here, while the real
        /// Android.Resource.Attribute has every framework attribute, so Lookup gives 0 and NameOf
        /// gives null for any id missing from these classes.
        /// </summary>
        public static class Attribute
        {
            public const int TextColorPrimary = 0x01010036;
            public const int TextColorSecondary = 0x01010038;
            public const int ProgressBarStyleHorizontal = 0x01010078;
            public const int StateFocused = 0x0101009c;
            public const int StateEnabled = 0x0101009e;
            public const int StateCheckable = 0x0101009f;
            public const int StateChecked = 0x010100a0;
            public const int StateSelected = 0x010100a1;
            public const int StatePressed = 0x010100a7;
            public const int StateEmpty = 0x010100a9;
            public const int ActionBarSize = 0x010102eb;
            public const int StateActivated = 0x010102fe;
            public const int SelectableItemBackground = 0x0101030e;
            public const int ColorPrimary = 0x01010433;
            public const int ColorAccent = 0x01010435;
            public const int SelectableItemBackgroundBorderless = 0x0101045c;
        }

        public static class Id
        {
            public const int Background = 0x01020000;
            public const int Content = 0x01020002;
            public const int Empty = 0x01020004;
            public const int Icon1 = 0x01020007;
            public const int Icon2 = 0x01020008;
            public const int List = 0x0102000a;
            public const int Message = 0x0102000b;
            public const int Text1 = 0x01020014;
            public const int Text2 = 0x01020015;
            public const int Title = 0x01020016;
            public const int Button1 = 0x01020019;
            public const int Button2 = 0x0102001a;
            public const int Home = 0x0102002c;
        }

        public static class Style
        {
            public const int ThemeBlackNoTitleBar = 0x01030009;
            public const int ThemeTranslucent = 0x0103000f;
        }

        static FieldInfo[] Fields(string kind) =>
            typeof(Resource).GetNestedTypes().FirstOrDefault(t => string.Equals(t.Name, kind == "attr" ? "Attribute" : kind, StringComparison.OrdinalIgnoreCase))?.GetFields() ?? new FieldInfo[0];

        /// <summary>The id of "@android:kind/name" (0 if this stand-in does not list it).</summary>
        internal static int Lookup(string kind, string name) =>
            Fields(kind).Where(f => string.Equals(f.Name, name.Replace("_", "").Replace(".", ""), StringComparison.OrdinalIgnoreCase)).Select(f => (int)f.GetValue(null)).FirstOrDefault();

        /// <summary>The XML attribute name of a framework attribute id ("state_checked" for StateChecked).</summary>
        internal static string NameOf(int attr)
        {
            var f = Fields("attr").FirstOrDefault(x => (int)x.GetValue(null) == attr);
            if (f == null) return null;
            var name = string.Concat(f.Name.Select((c, i) => i > 0 && char.IsUpper(c) ? c.ToString() : c.ToString()));
            return char.ToLowerInvariant(name[0]) + name.Substring(1);
        }
    }
}
