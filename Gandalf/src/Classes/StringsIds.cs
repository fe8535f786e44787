using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using CyveZo.App.Common.Logging;
using CyveZo.XPlatform.Logging;
using ILogger = CyveZo.App.Common.Logging.ILogger;
using Resources;
using Newtonsoft.Json;

namespace Gandalf.Classes
{
    /// <summary>
    /// Tuple containing translation and reference to where it came from (stringID)
    /// This is intended for test automation and debugging, not as a replacement for use of the same key in all contexts.
    /// </summary>
    [DebuggerDisplay("Text = {Text} UITestID = {UITestID}")]
    public class StringsIds : IEquatable<StringsIds>
    {
        private static readonly ILogger logger = LogProvider.LogManager.GetLogger<StringsIds>();

        /// <summary>
        /// Default instance has a null key and empty text.
        /// </summary>
        public StringsIds() : this(null, string.Empty)
        {
        }

        public StringsIds(string uiTestID, string text)
        {
            UITestID = uiTestID;
            Text = text;
        }

        /// <summary>
        /// For serialization. JsonConstructor is used to prevent Json.NET from using the other unwanted constructors.
        /// </summary>
        /// <param name="uiTestID">The UI test ID.</param>
        [JsonConstructor]
        public StringsIds(string uiTestID)
        {
            UITestID = uiTestID;

            if(string.IsNullOrEmpty(UITestID))
            {
                Text = string.Empty;
            }
            else
            {
                //Reflection to get back the Text from ui test id
                Text = typeof(Strings).GetRuntimeProperty(uiTestID)?.GetValue(null)?.ToString();
                if(Text == null)
                {
                    Text = string.Empty;
                    logger.Warn("Lookup of '{0}' failed!", uiTestID);
                }
            }
        }


        /// <summary>
        /// Looks the text up by key, as the key-only constructor does, and formats it with args; a
        /// key with no text (the app's "TODO UX", text not localized yet) shows the args themselves.
        /// </summary>
        public StringsIds(string key, params object[] args) : this(key)
        {
            if(args != null && args.Length > 0)
            {
                Text = string.IsNullOrEmpty(Text) ? string.Join(" ", args) : string.Format(Text, args);
            }
        }

        public static StringsIds DialogGenericError => new StringsIds(nameof(DialogGenericError));
        public static StringsIds HearingInstrumentNotSupported => new StringsIds(nameof(HearingInstrumentNotSupported));

        public string UITestID { get; }
        public string Text { get; }
        public int Length => Text?.Length ?? 0;

        public StringsIds ToLower()
        {
            return new StringsIds(UITestID, Text?.ToLower());
        }

        public StringsIds ToUpper()
        {
            return new StringsIds(UITestID, Text?.ToUpper());
        }

        /// <summary>
        /// The result keeps the left operand's key; for string + StringsIds it keeps the right
        /// operand's key. Null operands contribute no text.
        /// </summary>
        public static StringsIds operator +(StringsIds first, StringsIds second)
        {
            return new StringsIds(first?.UITestID, first?.Text + second?.Text);
        }

        public static StringsIds operator +(StringsIds first, string second)
        {
            return new StringsIds(first?.UITestID, first?.Text + second);
        }

        public static StringsIds operator +(string first, StringsIds second)
        {
            return new StringsIds(second?.UITestID, first + second?.Text);
        }

        /// <summary>
        /// Equality needs both the key and the text to match, so the same key after Format or
        /// ToUpper compares unequal.
        /// </summary>
        public static bool operator ==(StringsIds first, StringsIds second)
        {
            if(ReferenceEquals(first, second))
            {
                return true;
            }

            if(first is null || second is null)
            {
                return false;
            }

            return first.UITestID == second.UITestID && first.Text == second.Text;
        }

        public static bool operator !=(StringsIds first, StringsIds second)
        {
            return !(first == second);
        }

        /// <summary>
        /// Throws FormatException when Text has placeholders the args do not cover.
        /// </summary>
        public StringsIds Format(params object[] args)
        {
            return new StringsIds(UITestID, string.Format(Text, args));
        }

        /// <summary>
        /// string.Substring(...) wrapper
        /// </summary>
        /// <returns>The substring.</returns>
        /// <param name="from">From.</param>
        /// <param name="length">Length.</param>
        public StringsIds Substring(int from, int length = -1)
        {
            return new StringsIds(UITestID, length < 0 ? Text?.Substring(from) : Text?.Substring(from, length));
        }

        public StringsIds Replace(string before, string after)
        {
            return new StringsIds(UITestID, Text?.Replace(before, after));
        }

        /// <summary>
        /// Hash combines the same two fields used by ==, keeping Equals and GetHashCode consistent.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = 624755824;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(UITestID);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Text);
            return hashCode;
        }

        public override bool Equals(object obj)
        {
            return obj is StringsIds && Equals((StringsIds) obj);
        }

        /// <summary>
        /// Null and empty text are shown as markers so blank labels stand out when debugging.
        /// </summary>
        public override string ToString()
        {
            //placeholder handling of empty strings so we can visually see one and try to find out why
            var text = Text;
            if(text == null)
            {
                text = "<null>";
            }
            else if(text == "")
            {
                text = "<empty>";
            }
            if(!string.IsNullOrEmpty(UITestID))
            {
                text += $" ({UITestID})";
            }

            return base.ToString() + ": " + text;
        }

        /// <summary>
        /// Returns false rather than throwing when either side is null.
        /// </summary>
        public bool Contains(string value)
        {
            if(Text == null || value == null)
            {
                return false;
            }

            return Text.Contains(value);
        }

        public bool Equals(StringsIds other)
        {
            return this == other;
        }
    }
}
