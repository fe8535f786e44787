/*
 * Shrinks its own text so a two-character sample fills the view without overflowing. Initialize
 * copies the view's paint into a private TextPaint once the typeface is chosen. On every layout
 * pass, the sample is measured with that paint at sizes falling from a cap toward 10, and the
 * first size that fits the measured frame is applied to the view.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.ViewControls;
using Math = Java.Lang.Math;

namespace Gandalf.Droid.Areas.Home.Cards
{
    /// <summary>
    /// Helps support max and min filling of the text in the view bounds
    /// </summary>
    public class CardCenterVolume : TextView
    {
        /// <summary>
        /// The fit is computed against this sample, never against whatever Text holds later, so the
        /// chosen size depends only on the frame.
        /// </summary>
        private const string TestString = "13";
        private int fontLimit;
        private readonly TextPaint testPaint = new TextPaint();
        private readonly Rect bounds = new Rect();

        public CardCenterVolume(Context context) : base(context)
        {
            Initialize();
        }

        public CardCenterVolume(Context context, IAttributeSet attrs) : base(context, attrs) 
        {
            Initialize();
        }

        public CardCenterVolume(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        private void Initialize()
        {
            Text = TestString;
            Typeface = TypefaceHelper.GetTypeface(SharedThemeManager.DarkTheme.FontStyles.CardTitle1Active);
            // Copying here, after Typeface is set, makes testPaint measure with the same typeface
            // as the drawn text; its size is overwritten on every fit attempt.
            testPaint.Set(Paint);
            SetTextSize(ComplexUnitType.Sp, 120);
            Gravity = GravityFlags.Center;
            SetSingleLine(true);
            SetIncludeFontPadding(false);
            fontLimit = Context.GetPxValue(120);
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            base.OnLayout(changed, left, top, right, bottom);
            AdjustFontSizeBasedOnFrame();
        }

        private void AdjustFontSizeBasedOnFrame()
        {
            float step = 0;
            do
            {
                // Each pass tries 2 px less. Example: with cap 300 and a 200x150 frame, size 200
                // fails because it is not below the height; if the sample is 160 px wide at 198
                // and 148 px at 196, the loop stops at 196.
                float targetTextSize = Math.Min(fontLimit, MeasuredHeight) - step;
                // Don't get smaller than 10
                if (targetTextSize < 10)
                {
                    break;
                }
                testPaint.TextSize = targetTextSize;
                testPaint.GetTextBounds(TestString, 0, TestString.Length, bounds);

                step += 2;
            } while (testPaint.TextSize >= MeasuredHeight || bounds.Width() >= MeasuredWidth); 

            // Set it to the largest size that fits within our text view
            if (Math.Abs(TextSize - testPaint.TextSize) > float.Epsilon)
            {
                // TextSize is reported in pixels, so the comparison is px to px, and the call is
                // skipped when the fitted size already matches.
                SetTextSize(ComplexUnitType.Px, testPaint.TextSize);
            }

            ClipToOutline = false;
        }
    }
}
