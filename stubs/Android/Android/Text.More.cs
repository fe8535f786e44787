// Stand-in for Android: Android.Text (spans, input filters, HTML, static layout).
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Android.Graphics;
using Android.Runtime;
using Java.Lang;

namespace Android.Text
{
    public interface ISpanned : ICharSequence { }
    public interface ISpannable : ISpanned { }

    public interface IInputFilter : IJavaObject
    {
        ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
    }

    /// <summary>Keeps at most the given number of characters.</summary>
    public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
    {
        public InputFilterLengthFilter(int max) { Max = max; }
        public int Max { get; }
        public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            int keep = Max - (dest.Length() - (dend - dstart));
            if (keep <= 0) return new Java.Lang.String("");
            if (keep >= end - start) return null;
            // Only the first keep chars are copied, so the result is always a plain string.
            // Android's length filter steps back one character rather than split a surrogate pair,
            // and returns a subsequence that keeps the source's spans.
            return new Java.Lang.String(source.ToString().Substring(start, keep));
        }
    }

    [Flags]
    public enum SpanTypes { ExclusiveExclusive = 33, ExclusiveInclusive = 34, InclusiveExclusive = 17, InclusiveInclusive = 18 }

    public partial class SpannableStringBuilder : ISpannable
    {
        readonly List<(Java.Lang.Object what, int start, int end, SpanTypes flags)> spans = new List<(Java.Lang.Object, int, int, SpanTypes)>();
        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags) => spans.Add((what, start, end, flags));
        public void RemoveSpan(Java.Lang.Object what) => spans.RemoveAll(s => s.what == what);
        public int SpanCount => spans.Count;
    }

    public class SpannableString : Java.Lang.Object, ISpannable
    {
        readonly string text;
        public SpannableString(string source) { text = source ?? ""; }
        public int Length() => text.Length;
        public char CharAt(int index) => text[index];
        /// <summary>
        /// Spans are dropped in this stub, unlike Android, which stores them with the text.
        /// </summary>
        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags) { }
        public override string ToString() => text;
    }

    public enum FromHtmlOptions { ModeLegacy = 0, ModeCompact = 63 }

    public static class Html
    {
        /// <summary>The text of the HTML: tags dropped, line breaks kept, entities decoded.</summary>
        public static ISpanned FromHtml(string source, FromHtmlOptions flags)
        {
            // The flags argument is ignored. The result carries no spans, so bold, links and other
            // markup are lost, unlike Android, which turns tags into style spans.
            var text = Regex.Replace(source ?? "", @"<br\s*/?>|</p>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]+>", "");
            return new SpannableString(System.Net.WebUtility.HtmlDecode(text));
        }
        public static ISpanned FromHtml(string source) => FromHtml(source, FromHtmlOptions.ModeLegacy);
    }

    public class TextPaint : Paint
    {
        public TextPaint() { }
        public TextPaint(PaintFlags flags) : base(flags) { }
        public TextPaint(Paint p) : base(p) { }
    }

    public abstract class Layout : Java.Lang.Object
    {
        public enum Alignment { AlignNormal = 0, AlignOpposite = 1, AlignCenter = 2 }
        protected Layout(string text, TextPaint paint, int width) { Text = text ?? ""; Paint = paint; Width = width; }
        public string Text { get; }
        public TextPaint Paint { get; }
        public int Width { get; }
        public abstract int LineCount { get; }
        public abstract int Height { get; }
    }

    /// <summary>Lays text out in lines of the width, with widths estimated from the paint's text size.</summary>
    public class StaticLayout : Layout
    {
        readonly int lines;
        readonly float spacingMult, spacingAdd;
        public StaticLayout(string source, TextPaint paint, int width, Alignment align, float spacingmult, float spacingadd, bool includepad) : base(source, paint, width)
        {
            spacingMult = spacingmult; spacingAdd = spacingadd;
            int count = 0;
            foreach (var paragraph in Text.Split('\n'))
            {
                var w = paint.MeasureText(paragraph);
                // The line count is estimated by dividing each paragraph's measured width by the
                // layout width; for example, 250 pixels of text at width 100 gives 3 lines.
                // Android breaks lines at word boundaries instead. Alignment and includepad are
                // ignored here.
                count += System.Math.Max(1, (int)System.Math.Ceiling(w / System.Math.Max(1, width)));
            }
            lines = count;
        }
        public StaticLayout(ICharSequence source, TextPaint paint, int width, Alignment align, float spacingmult, float spacingadd, bool includepad) : this(source?.ToString(), paint, width, align, spacingmult, spacingadd, includepad) { }
        public override int LineCount => lines;
        public override int Height
        {
            get
            {
                var m = Paint.GetFontMetrics();
                var line = (m.Bottom - m.Top) * spacingMult + spacingAdd;
                return (int)System.Math.Ceiling(line * lines);
            }
        }
    }
}

namespace Android.Text.Method
{
    public class ScrollingMovementMethod : Java.Lang.Object, IMovementMethod { }
    public class LinkMovementMethod : ScrollingMovementMethod
    {
        public static IMovementMethod Instance { get; } = new LinkMovementMethod();
    }
    public class PasswordTransformationMethod : Java.Lang.Object, ITransformationMethod
    {
        public static PasswordTransformationMethod Instance { get; } = new PasswordTransformationMethod();
    }
    public class HideReturnsTransformationMethod : Java.Lang.Object, ITransformationMethod
    {
        public static HideReturnsTransformationMethod Instance { get; } = new HideReturnsTransformationMethod();
    }
}

namespace Android.Text.Style
{
    public interface ILeadingMarginSpan : IJavaObject { int GetLeadingMargin(bool first); }

    public class LeadingMarginSpanStandard : Java.Lang.Object, ILeadingMarginSpan
    {
        readonly int first, rest;
        public LeadingMarginSpanStandard(int first, int rest) { this.first = first; this.rest = rest; }
        public LeadingMarginSpanStandard(int every) : this(every, every) { }
        public int GetLeadingMargin(bool first) => first ? this.first : rest;
    }

    public class ForegroundColorSpan : Java.Lang.Object
    {
        public ForegroundColorSpan(Color color) { ForegroundColor = color; }
        public Color ForegroundColor { get; }
    }

    public class StyleSpan : Java.Lang.Object
    {
        public StyleSpan(TypefaceStyle style) { Style = style; }
        public TypefaceStyle Style { get; }
    }
}
