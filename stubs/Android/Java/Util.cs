// Stand-in for Java: java.util (Locale).
using System.Globalization;

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        public Locale(string language) : this(language, "") { }
        public Locale(string language, string country) { Language = language ?? ""; Country = country ?? ""; }
        public static Locale Default { get; set; } = FromCulture(CultureInfo.CurrentCulture);
        public static Locale English => new Locale("en");
        public static Locale Us => new Locale("en", "US");
        public static Locale German => new Locale("de");
        public static Locale Germany => new Locale("de", "DE");
        /// <summary>The device's locale follows the host's culture; a host without one (the invariant culture) gets Android's default, en_US.</summary>
        static Locale FromCulture(CultureInfo c) { if (c.Name.Length == 0) return new Locale("en", "US"); var parts = c.Name.Split('-'); return new Locale(parts[0], parts.Length > 1 ? parts[^1] : ""); }
        public static Locale GetDefault(Locale.Category category) => Default;
        public static void SetDefault(Locale locale) => Default = locale;
        public static Locale ForLanguageTag(string tag) { var parts = (tag ?? "").Split('-', '_'); return new Locale(parts[0], parts.Length > 1 ? parts[^1] : ""); }
        public string Language { get; }
        public string Country { get; }
        public string DisplayName => DisplayLanguage;
        public string DisplayLanguage { get { try { return CultureInfo.GetCultureInfo(Language).EnglishName; } catch { return Language; } } }
        public string ToLanguageTag() => Country.Length > 0 ? Language + "-" + Country : Language;
        public override string ToString() => Country.Length > 0 ? Language + "_" + Country : Language;
        public enum Category { Display, Format }
    }
}

namespace Java.Util
{
    public sealed class UUID : Java.Lang.Object
    {
        readonly System.Guid guid;
        UUID(System.Guid guid) { this.guid = guid; }
        public static UUID FromString(string name) => new UUID(System.Guid.Parse(name));
        public static UUID RandomUUID() => new UUID(System.Guid.NewGuid());
        public override string ToString() => guid.ToString("D");
        public override bool Equals(object obj) => obj is UUID u && u.guid == guid;
        public override int GetHashCode() => guid.GetHashCode();
    }
}

namespace Java.Util
{
    public class Random : Java.Lang.Object
    {
        readonly System.Random random;
        public Random() { random = new System.Random(); }
        /// <summary>
        /// The seed is cut to an int and fed to System.Random, so a seed gives a different sequence
        /// than in Java.
        /// </summary>
        public Random(long seed) { random = new System.Random((int)seed); }
        /// <summary>
        /// int.MaxValue is never returned, since Next excludes its upper bound; Java's nextInt can
        /// return any int.
        /// </summary>
        public int NextInt() => random.Next(int.MinValue, int.MaxValue);
        public int NextInt(int bound) => random.Next(bound);
        public double NextDouble() => random.NextDouble();
        public float NextFloat() => (float)random.NextDouble();
        public bool NextBoolean() => random.Next(2) == 1;
    }
}
