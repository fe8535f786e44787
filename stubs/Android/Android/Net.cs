// Stand-in for Android: Android.Net (Uri).
using System;

namespace Android.Net
{
    public abstract class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        sealed class Parsed : Uri { public Parsed(string s) : base(s) { } }

        readonly string text;
        readonly System.Uri uri;
        protected Uri(string text)
        {
            this.text = text ?? "";
            System.Uri.TryCreate(this.text, UriKind.RelativeOrAbsolute, out uri);
        }

        public static Uri Parse(string uriString) => new Parsed(uriString);
        public static Uri FromFile(Java.IO.File file) => new Parsed("file://" + file.AbsolutePath);
        public static Uri Empty => new Parsed("");

        bool Abs => uri != null && uri.IsAbsoluteUri;
        public string Scheme => Abs ? uri.Scheme : null;
        public string Host => Abs ? uri.Host : null;
        public string UserInfo => Abs ? (uri.UserInfo.Length > 0 ? uri.UserInfo : (uri.IsAbsoluteUri && !text.Contains("//") ? uri.AbsolutePath.Split('@')[0] : null)) : null;
        public string SchemeSpecificPart => Abs ? text.Substring(text.IndexOf(':') + 1) : text;
        public static Uri FromParts(string scheme, string ssp, string fragment) => new Parsed(scheme + ":" + ssp + (fragment != null ? "#" + fragment : ""));
        public int Port => Abs ? uri.Port : -1;
        public string Path => Abs ? System.Uri.UnescapeDataString(uri.AbsolutePath) : text;
        /// <summary>
        /// Query and Fragment come back still percent-encoded in this stub, unlike Android, whose
        /// getQuery and getFragment decode them.
        /// </summary>
        public string Query => Abs && uri.Query.Length > 0 ? uri.Query.Substring(1) : null;
        public string Fragment => Abs && uri.Fragment.Length > 0 ? uri.Fragment.Substring(1) : null;
        public string LastPathSegment => Abs ? uri.Segments[^1].Trim('/') : System.IO.Path.GetFileName(text);
        public string GetQueryParameter(string key)
        {
            if (Query == null) return null;
            foreach (var part in Query.Split('&'))
            {
                var kv = part.Split('=', 2);
                if (System.Uri.UnescapeDataString(kv[0]) == key) return kv.Length > 1 ? System.Uri.UnescapeDataString(kv[1]) : "";
            }
            return null;
        }
        public override string ToString() => text;
        public override bool Equals(object obj) => obj is Uri u && u.text == text;
        public override int GetHashCode() => text.GetHashCode();
    }
}
