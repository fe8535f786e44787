/*
 * Draws the view's text on a single line, shrinking it until it fits the width. OnDraw lowers the
 * paint's text size in steps of 5, backs off one step, then lowers it in steps of 1. It centres
 * the text vertically, and horizontally only when no shrinking was needed. The original size is
 * restored at the end, so every draw starts again from the configured size.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;

namespace Gandalf.Droid.Areas.Home.Cards.CardCenter
{
    public class CardAutosizeLabelControl : TextView
    {
        public CardAutosizeLabelControl(Context context) : base(context)
        {
        }

        public CardAutosizeLabelControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public CardAutosizeLabelControl(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        /// <summary>
        /// base.OnDraw is not called, so TextView's own text drawing is replaced by the single
        /// DrawText below.
        /// </summary>
        protected override void OnDraw(Canvas canvas)
        {
            bool noOverflow = false;

            //remember original size
            var oldTextSize = Paint.TextSize;

            Paint.Color = new Android.Graphics.Color(TextColors.DefaultColor);
            var text = Text;

            var width = Width;
            if (width == 0)
                return;

            // Coarse pass. For example, a size of 40 that first fits at 30 goes back up to 35, and
            // the fine pass then lowers it 1 at a time, say to 32.
            while (Paint.MeasureText(text) > width)
            {
                Paint.TextSize -= 5;
                noOverflow = true;
            }

            if (noOverflow)
            {
                Paint.TextSize += 5;
            }

            while (Paint.MeasureText(text) > width)
            {
                Paint.TextSize -= 1;
                noOverflow = true;
            }

            var bounds = Paint.GetFontMetrics();

            var yPos = (Height - bounds.Ascent) / 2;
            // Text that had to shrink starts at the left edge. Text that fit from the start is
            // centred by the leftover width.
            var xPos = noOverflow ? 0 : (width - Paint.MeasureText(text)) / 2;

            canvas.DrawText(text, xPos, yPos, Paint);

            //reset size
            Paint.TextSize = oldTextSize;
        }
    }
}
