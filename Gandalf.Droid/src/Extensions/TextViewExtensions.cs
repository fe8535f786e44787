/*
 * Applies a FontStyle to a TextView: size, typeface, gravity from the horizontal alignment, color,
 * line spacing, caps and a leading-margin indent. Call it after the text is set, because the
 * indent span is built from the current text and replaces it.
 */
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Widget;

namespace Gandalf.Droid.Extensions;

public static class TextViewExtensions
{
    public static void SetTextStyle(this TextView textView, FontStyle fontStyle)
    {
        if (fontStyle.TextSizeUnit == TextSizeUnit.DeviceIndependentPoints)
        {
            textView.SetTextSize(ComplexUnitType.Dip, fontStyle.Size);
        }
        else
        {
            // Other units go through the plain TextSize setter, which Android reads as sp.
            textView.TextSize = fontStyle.Size;
        }

        textView.Typeface = TypefaceHelper.GetTypefaceFromString(fontStyle.FullName);
        textView.Gravity = fontStyle.HorizontalAlignment.ToGravityFlags();
        textView.SetTextColor(fontStyle.TextColor.ToDroidColor());

        // Points: with a multiplier of 0 the line height equals the converted value alone, e.g. 20
        // at density 3 gives 60 px.
        if (fontStyle.LineSpaceUnit == LineSpaceUnit.Points)
        {
            //Line height(in pixels)
            textView.SetLineSpacing(textView.Context.GetPxValue(fontStyle.LineSpace), 0);
        }
        else if (fontStyle.LineSpaceUnit == LineSpaceUnit.Lines)
        {
            // Lines: LineSpace is a multiplier, so 1.5 gives one and a half times the normal line
            // height.
            textView.SetLineSpacing(0, fontStyle.LineSpace);
        }

        textView.SetAllCaps(fontStyle.ForceToUpperCase);

        // The indent is applied only when both indents are positive and the text is not blank.
        if (fontStyle.HangingHeadIndent > 0 && fontStyle.FirstLineHeadIndent > 0 && !string.IsNullOrWhiteSpace(textView.Text))
        {
            var spannable = new SpannableStringBuilder(textView.Text);
            spannable.SetSpan(new LeadingMarginSpanStandard(textView.Context.GetPxValue(fontStyle.FirstLineHeadIndent), textView.Context.GetPxValue(fontStyle.HangingHeadIndent)), 0, spannable.Length() - 1, SpanTypes.ExclusiveExclusive);
            textView.SetText(spannable, TextView.BufferType.Spannable);
        }
    }
}
