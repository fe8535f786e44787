using Android.Content;
using Android.Graphics;
using Android.Text.Style;
using Android.Util;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.ViewControls;
using static Gandalf.Droid.Shared.ViewControls.LabelControl;

namespace Gandalf.Droid.Areas.Main
{
    /// <summary>
    /// Label that draws its text on one line and shrinks the font until it fits the view's width.
    /// </summary>
    public class AutosizeLabelControl : LabelControl
    {
        public AutosizeLabelControl(Context context) : base(context)
        {
        }

        public AutosizeLabelControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {

        }

        public AutosizeLabelControl(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {

        }

        protected override void OnDraw(Canvas canvas)
        {
            var resized = false;
            var originalTextSize = Paint.TextSize;
            Paint.Color = new Color(TextColors.DefaultColor);
            var text = Text;
            var width = Width;
            // Coarse pass in steps of 5, then a step back up and single-point steps; for example,
            // at 40 it goes 35, 30, back to 35, then 34 and down to the first size that fits.
            while (Paint.MeasureText(text) > width)
            {
                //adjust or smaller
                Paint.TextSize -= 5;
                resized = true;
            }
            //check if we had to downsize
            if (resized)
            {
                //resize up to find closest size
                Paint.TextSize += 5;
            }
            while (Paint.MeasureText(text) > width)
            {
                Paint.TextSize -= 1;
                resized = true;
            }
            //get font metrics
            var fontMetrics = Paint.GetFontMetrics();

            //calculate baseline
            var baseline = resized ? Height - fontMetrics.Descent : -fontMetrics.Ascent;

            //calculate hoffset
            var hOffset = resized ? 0 : (width - Paint.MeasureText(text)) / 2;

            //now we have values for baseline and hOffset
            canvas.DrawText(text, hOffset, baseline, Paint);

            //set original size of paint so it not changed.
            Paint.TextSize = originalTextSize;
        }
    }
}
