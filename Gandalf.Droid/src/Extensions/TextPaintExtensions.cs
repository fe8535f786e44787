/*
 * Text measurement and font setup for Paint objects. GetTextViewHeight lays the text out with a
 * StaticLayout at the given pixel width, with no extra line spacing and font padding included. It
 * returns the layout's height, or logs and returns -1 if layout throws.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Util;
using CyveZo.App.Common.Logging;

namespace Gandalf.Droid.Extensions;

public static class TextPaintExtensions
{
    private static readonly ILogger logger = LogProvider.LogManager.GetLogger(typeof(TextPaintExtensions));

    public static int GetTextViewHeight(this TextPaint paint, string testText, int customWidth)
    {
        var resultHeight = -1;
        try
        {
            using (var staticLayout = new StaticLayout(testText, paint, customWidth, Layout.Alignment.AlignNormal, 1.0f, 0.0f, true))
            { 
                resultHeight = staticLayout.Height;
            }
        }
        catch (Exception ex)
        {
            logger.Error(ex, "Exception thrown in TextPaintExtensions.GetTextViewHeight");
        }

        return resultHeight;
    }

    public static void SetFontStyle(this Paint TextPaint, FontStyle fontStyle, Context context)
    {
        // Size is always taken as dp here, whatever TextSizeUnit says; 16 at density 2 gives 32
        // px.
        TextPaint.TextSize = TypedValue.ApplyDimension(ComplexUnitType.Dip, fontStyle.Size, context.Resources.DisplayMetrics);
        TextPaint.SetTypeface(TypefaceHelper.GetTypefaceFromString(fontStyle.FullName));
    }
}
