// Stand-in for Android: small Android.OS, Android.Views and Android.Text types the views use.
using System;
using Android.Runtime;

namespace Android.OS
{
    public interface IBinder : IJavaObject { }
    public class Binder : Java.Lang.Object, IBinder { }
}

namespace Android.Views.Accessibility
{
    public enum EventTypes { ViewClicked = 1, ViewLongClicked = 2, ViewSelected = 4, ViewFocused = 8, ViewTextChanged = 16, WindowStateChanged = 32, Announcement = 16384 }
}

namespace Android.Views.InputMethods
{
    [Flags]
    public enum ImeAction { Unspecified = 0, None = 1, Go = 2, Search = 3, Send = 4, Next = 5, Done = 6, Previous = 7, ImeMaskAction = 255 }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes { Null = 0, ClassText = 1, ClassNumber = 2, ClassPhone = 3, ClassDatetime = 4, TextVariationEmailAddress = 32, TextVariationPassword = 128, TextVariationVisiblePassword = 144, TextFlagCapSentences = 16384, TextFlagMultiLine = 131072, TextFlagNoSuggestions = 524288, NumberFlagDecimal = 8192, NumberFlagSigned = 4096 }

    public interface IEditable : Java.Lang.ICharSequence { }

    public partial class SpannableStringBuilder : Java.Lang.Object, IEditable
    {
        /// <summary>
        /// Plain text only; no spans are kept, unlike Android's SpannableStringBuilder.
        /// </summary>
        readonly System.Text.StringBuilder text;
        public SpannableStringBuilder() { text = new System.Text.StringBuilder(); }
        public SpannableStringBuilder(string value) { text = new System.Text.StringBuilder(value ?? ""); }
        public int Length() => text.Length;
        public char CharAt(int index) => text[index];
        public SpannableStringBuilder Append(string value) { text.Append(value); return this; }
        public override string ToString() => text.ToString();
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(Java.Lang.ICharSequence text, int start, int before, int after) { Text = text?.ToString(); Start = start; BeforeCount = before; AfterCount = after; }
        public string Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable editable) { Editable = editable; }
        public IEditable Editable { get; }
    }

    public static class TextUtils
    {
        public enum TruncateAt { Start = 0, Middle = 1, End = 2, Marquee = 3 }
        public static bool IsEmpty(string str) => string.IsNullOrEmpty(str);
        public static bool IsEmpty(Java.Lang.ICharSequence str) => str == null || str.Length() == 0;
    }
}

namespace Android.Text.Method
{
    public interface IMovementMethod : IJavaObject { }
    public interface ITransformationMethod : IJavaObject { }
}

namespace Android.Telephony
{
    public enum NetworkType { Unknown = 0, Gprs = 1, Edge = 2, Umts = 3, Cdma = 4, Evdo0 = 5, EvdoA = 6, OneXrtt = 7, Hsdpa = 8, Hsupa = 9, Hspa = 10, Iden = 11, EvdoB = 12, Lte = 13, Ehrpd = 14, Hspap = 15, Nr = 20 }

    public partial class TelephonyManager : Java.Lang.Object
    {
        internal TelephonyManager() { }
        /// <summary>The SIM's country (empty: the device has no SIM). The host may set it.</summary>
        public static string SimCountry { get; set; } = "";
        public string SimCountryIso => SimCountry;
        /// <summary>
        /// NetworkCountryIso repeats the SIM country here, unlike Android, which reports the
        /// country of the network the device is registered on.
        /// </summary>
        public string NetworkCountryIso => SimCountry;
        /// <summary>
        /// Always Unknown in this stub, unlike Android, which reports the current data network's
        /// type.
        /// </summary>
        public NetworkType NetworkType => NetworkType.Unknown;
    }
}
