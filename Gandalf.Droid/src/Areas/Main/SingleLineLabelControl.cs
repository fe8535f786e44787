/*
 * Draws the label's text on one line. The paint's text size shrinks one unit at a time until the
 * text fits the view width, and the text is then drawn horizontally centred, resting on the bottom
 * edge.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.ViewControls;
using static Gandalf.Droid.Shared.ViewControls.LabelControl;

namespace Gandalf.Droid.Areas.Main
{
    public class SingleLineLabelControl : LabelControl
    {
        public SingleLineLabelControl(Context context) : base(context)
        {
        }

        public SingleLineLabelControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {

        }

        public SingleLineLabelControl(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {

        }

        protected override void OnDraw(Canvas canvas)
        {

            // Restored after drawing so each draw starts again from the configured size.
            var originalTextSize = Paint.TextSize;
            Paint.Color = new Color(TextColors.DefaultColor);
            var text = Text;
            var width = Width;
            // Example: width 200 and text measuring 230 at size 40 lower the size step by step; if
            // it measures 196 at size 34, hOffset is (200 - 196) / 2 = 2.
            while (Paint.MeasureText(text) > width)
            {
                //adjust or smaller
                Paint.TextSize -= 1;
            }
            {
                //get font metrics
                var fontMetrics = Paint.GetFontMetrics();

                //calculate baseline
                var baseline = Height - fontMetrics.Descent;

                //calculate hoffset
                var hOffset = (width - Paint.MeasureText(text)) / 2;

                //now we have values for baseline and hOffset
                canvas.DrawText(text, hOffset, baseline, Paint);

                //set original size of paint so it not changed.
                Paint.TextSize = originalTextSize;
            }
        }
    }
}
