/*
 * Draws a callout bubble: a rounded rectangle with a small downward triangle at its bottom center,
 * a drop shadow, a tinted icon centered at the top and a line of text centered beneath it. The
 * caller sets Text, TextFontStyle, IconResId and the colors first. Draw, PossibleWidth and
 * PossibleHeight then each decode the icon and re-measure the text from those properties. The two
 * sizing methods report the space the bubble needs including shadow and pointer, or -1 if
 * measuring throws.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Gandalf.Droid.Extensions;
using CyveZo.App.Common.Logging;
using System;

namespace Gandalf.Droid.Areas.Personal.Finder
{
    public class FinderHiDrawable: Drawable
    {
        private static readonly ILogger logger = LogProvider.LogManager.GetLogger<FinderHiDrawable>();
        Context _context;
        readonly int TopBottomMargin;
        readonly int LeftRightMargin;
        readonly int TriangleRadius;
        readonly int TriangleWidth;
        readonly int BorderWidth;
        readonly int ShadowRadius;

        /// <summary>
        /// These paints and the text bounds rect are reused and overwritten on every Draw and
        /// sizing call.
        /// </summary>
        Paint paintBackground = new Paint();
        Paint paintBackgroundBorder = new Paint();
        Paint paintText = new Paint();
        Paint paintIcon = new Paint();
        Rect textRect = new Rect();
        readonly Color ShadowColor = new Color(0, 0, 0, 80);

        public FinderHiDrawable(Context context) : base()
        {
            _context = context;
            this.ShadowRadius = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 5, _context.Resources.DisplayMetrics);
            this.TopBottomMargin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 5, _context.Resources.DisplayMetrics);
            this.LeftRightMargin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 25, _context.Resources.DisplayMetrics);
            this.TriangleRadius = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 10, _context.Resources.DisplayMetrics);
            this.TriangleWidth = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 5, _context.Resources.DisplayMetrics);
            this.BorderWidth = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 1, _context.Resources.DisplayMetrics);

            Initialize();
        }

        void Initialize()
        {
            paintText.Color = Color.White;
            paintText.TextSize = 50f;

            paintBackground.SetStyle(Paint.Style.Fill);
            paintBackground.AntiAlias = true;
            paintBackground.Color = Color.White;

            // Because this paint fills as well as strokes, drawing the path with it and then with
            // the fill paint leaves only the outer half of the stroke and the shadow showing.
            paintBackgroundBorder.SetStyle(Paint.Style.FillAndStroke);
            paintBackgroundBorder.AntiAlias = true;
            paintBackgroundBorder.Color = Color.Gray;
            paintBackgroundBorder.StrokeWidth = this.BorderWidth;
        }

        public override void Draw(Canvas canvas)
        {
            // Text must be non-null and IconResId decodable before drawing, because Draw catches
            // nothing, unlike the sizing methods.
            Bitmap bitmap = BitmapFactory.DecodeResource(_context.Resources, IconResId);

            this.paintText.TextSize = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, TextFontStyle.Size, this._context.Resources.DisplayMetrics);
            this.paintText.SetTypeface(TypefaceHelper.GetTypefaceFromString(TextFontStyle.FullName));
            paintText.GetTextBounds(Text, 0, Text.Length, textRect);

            int iconWidth = bitmap.Width;
            int textWidth = textRect.Width();

            int totalDrawingWidth = canvas.Width - ShadowRadius;
            // Ascent is negative, so subtracting it adds the text height above the baseline; a 48
            // px icon, ascent -40, 5 px margins and 5 px shadow give 48 + 40 + 10 + 5 = 103.
            int totalDrawingHeight = (int)(bitmap.Height - paintText.GetFontMetrics().Ascent) + TopBottomMargin * 2 + ShadowRadius;

            int left = totalDrawingWidth / 2 - iconWidth / 2;
            // left centers the icon horizontally, and top is used as the x coordinate that centers
            // the text.
            int top = totalDrawingWidth / 2 - textWidth / 2;
            // The baseline sits below the icon by one margin plus the ascent height, so the
            // tallest glyphs start right under the icon's margin.
            float bottom = bitmap.Height + TopBottomMargin + ShadowRadius - paintText.GetFontMetrics().Ascent;

            paintBackgroundBorder.Color = BorderColor;

            // Only the border paint casts the shadow; ShadowYOffset lifts it by TriangleRadius
            // when IsSelected.
            paintBackgroundBorder.SetShadowLayer(ShadowRadius, 0, ShadowYOffset, ShadowColor);
            Path backgroundPath = this.GetBackground(ShadowRadius, ShadowRadius, totalDrawingWidth, totalDrawingHeight);
            canvas.DrawPath(backgroundPath, paintBackgroundBorder);

            this.paintBackground.Color = BackgroundColor;

            canvas.DrawPath(backgroundPath, this.paintBackground);

            paintIcon.SetColorFilter(new PorterDuffColorFilter(IconTextColor, PorterDuff.Mode.SrcAtop));
            canvas.DrawBitmap(bitmap, left, TopBottomMargin + ShadowRadius, paintIcon);

            paintText.Color = IconTextColor;
            canvas.DrawText(Text, top, bottom, paintText);
        }

        /// <summary>
        /// Returns a rounded rectangle with 6 px corners plus a triangle whose base spans 2 ×
        /// TriangleWidth, centered on the bottom edge, with its tip TriangleRadius below. At 1x
        /// density with left 5 and right 105, the base runs from 50 to 60 and the tip is at x 55.
        /// </summary>
        Path GetBackground(int left, int top, int right, int bottom)
        {
            int width = right - left;
            var trianglePath = new Path();
            trianglePath.MoveTo(width / 2 - TriangleWidth + left, bottom);
            trianglePath.LineTo(width / 2 + left, bottom + TriangleRadius);
            trianglePath.LineTo(width / 2 + TriangleWidth + left, bottom);
            trianglePath.Close();

            var borderRect = new RectF(left, top, right, bottom);
            var borderPath = new Path();
            borderPath.AddRoundRect(borderRect, 6, 6, Path.Direction.Cw);

            borderPath.AddPath(trianglePath);

            return borderPath;
        }

        /// <summary>
        /// The wider of icon and text, plus LeftRightMargin and ShadowRadius: a 48 px icon and 60
        /// px text give 60 + 25 + 5 = 90 at 1x. Any exception is logged and -1 returned, so callers
        /// need to check for it.
        /// </summary>
        public int PossibleWidth()
        {
            try
            {
                Bitmap bitmap = BitmapFactory.DecodeResource(_context.Resources, IconResId);

                this.paintText.TextSize = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, TextFontStyle.Size, this._context.Resources.DisplayMetrics);
                this.paintText.SetTypeface(TypefaceHelper.GetTypefaceFromString(TextFontStyle.FullName));
                paintText.GetTextBounds(Text, 0, Text.Length, textRect);

                return (bitmap.Width > textRect.Width() 
                    ? bitmap.Width + LeftRightMargin + ShadowRadius 
                    : textRect.Width() + LeftRightMargin + ShadowRadius);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Exception was thrown in FinderHiDrawable");
            }

            return -1;
        }

        /// <summary>
        /// Draw's height plus TriangleRadius for the pointer and two border widths for the stroke;
        /// with Draw's example numbers, 103 + 10 + 2 = 115.
        /// </summary>
        public int PossibleHeight()
        {
            try
            {
                Bitmap bitmap = BitmapFactory.DecodeResource(_context.Resources, IconResId);

                this.paintText.TextSize = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, TextFontStyle.Size, this._context.Resources.DisplayMetrics);
                this.paintText.SetTypeface(TypefaceHelper.GetTypefaceFromString(TextFontStyle.FullName));
                paintText.GetTextBounds(Text, 0, Text.Length, textRect);

                return (int)(bitmap.Height 
                    - paintText.GetFontMetrics().Ascent)
                    + TopBottomMargin * 2
                    + ShadowRadius
                    + TriangleRadius
                    + this.BorderWidth * 2;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Exception was thrown in FinderHiDrawable");
            }

            return -1;
        }

        public string Text { get; set; }
        public FontStyle TextFontStyle { get; set; }
        public int IconResId { get; set; }
        public Color IconTextColor { get; set; }
        public Color BorderColor { get; set; }
        public Color BackgroundColor { get; set; }

        public bool IsSelected
        {
            get;
            set;
        }

        public int ShadowYOffset
        {
            get
            {
                return this.IsSelected ? -TriangleRadius : 0;
            }
        }

        public override int Opacity
        {
            get
            {
                return 1;
            }
        }

        public override void SetAlpha(int alpha)
        {
        }

        public override void SetColorFilter(ColorFilter colorFilter)
        {
        }
    }
}
