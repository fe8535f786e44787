/*
 * Draws a horizontal progress bar as a rounded rectangle with three layers: a background fill, a
 * left-aligned progress fill whose width scales with ProgressValue, and a rounded border stroked
 * on top. Draw clips the canvas to the rounded outline so the two rectangular fills take on the
 * rounded corners, then restores the canvas. Border width and corner radius come from the
 * context's display metrics at construction. Colours are read from the three PelnoDor properties
 * on every draw. Only a ProgressValue change requests a redraw, so colour changes appear at the
 * next draw from any other cause.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.Controls;
using CyveZo.App.Common.Extensions;
using TypedValue = Android.Util.TypedValue;

namespace Gandalf.Droid.Shared.Graphics.Drawables
{
    public class HorizontalProgressDrawable : Drawable
    {
        /// <summary>
        /// Used only in the constructor to read display metrics.
        /// </summary>
        private Context _context;
        
        private PelnoDor _backgroundColor;
        private PelnoDor _borderColor;
        private PelnoDor _progressColor;
        
        /// <summary>
        /// Shared by both fills, and Draw reassigns its colour before each fill, so the white set
        /// in the constructor is never what appears on screen.
        /// </summary>
        private Paint paintProgress = new Paint();
        private Paint paintBorder = new Paint();
        
        /// <summary>
        /// Fraction of the width to fill. Draw multiplies by it without clamping, so the clip path
        /// is the only limit on values above 1.
        /// </summary>
        private double _progressValue;
        private int _borderWidth;
        private int _cornerRadius;

        public HorizontalProgressDrawable(Context context) : base()
        {
            _context = context;
            // 1 dp and 12 dp are converted to pixels and truncated to int; at density 2.0, for
            // example, these become 2 px and 24 px.
            _borderWidth = (int)TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, 1, _context.Resources.DisplayMetrics);
            _cornerRadius = (int)TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, 12, _context.Resources.DisplayMetrics);

            paintBorder.AntiAlias = true;
            paintBorder.SetStyle(Paint.Style.Stroke);
            paintBorder.StrokeWidth = _borderWidth;
            paintBorder.Color = Color.Black;

            paintProgress.AntiAlias = true;
            paintProgress.SetStyle(Paint.Style.Fill);
            paintProgress.Color = Color.White;

            _progressValue = 0;
        }

        public override void Draw(Canvas canvas)
        {
            canvas.Save();
            // Shifts by half the stroke width so that the border stroke, which is centred on the
            // outline, keeps its top and left half inside the bounds. Integer division means a 1
            // px border shifts by 0.
            canvas.Translate(_borderWidth / 2, _borderWidth/2);

            // Shrunk by the full border width at the right and bottom to balance the translation
            // above.
            RectF roundedRect = new RectF(Bounds.Left,
                                          Bounds.Top,
                                          Bounds.Right - _borderWidth,
                                          Bounds.Bottom - _borderWidth);

            Path path = new Path();
            path.AddRoundRect(roundedRect, _cornerRadius, _cornerRadius, Path.Direction.Cw);
            // This clip is what rounds the corners of the plain rectangles drawn next.
            canvas.ClipPath(path);

            //Draw progress background
            RectF rectBg = new RectF(Bounds.Left, 
                                     Bounds.Top, 
                                     Bounds.Right - _borderWidth, 
                                     Bounds.Bottom);
            paintProgress.Color = BackgroundColor.ToDroidColor(1);
            canvas.DrawRect(rectBg, paintProgress);

            //Draw progress
            double progressRight = (Bounds.Right - _borderWidth) * _progressValue;

            RectF rectProgress = new RectF(Bounds.Left,
                                           Bounds.Top,
                                           (float)progressRight,
                                           Bounds.Bottom);
            paintProgress.Color = ProgressColor.ToDroidColor(1);
            canvas.DrawRect(rectProgress, paintProgress);

            // Stroked last so the border sits above both fills, using the same rounded rectangle
            // as the clip.
            paintBorder.Color = BorderColor.ToDroidColor(1);
            canvas.DrawRoundRect(roundedRect, _cornerRadius, _cornerRadius, paintBorder);            

            // Undoes the translation and clip so that later drawing on this canvas is unaffected.
            canvas.Restore();
        }

        public double ProgressValue
        {
            set
            {
                _progressValue = value;
                // Requests a redraw so the new fill width shows; the colour setters below do not
                // do this.
                InvalidateSelf();
            }
            get
            {
                return _progressValue;
            }
        }

        public PelnoDor BackgroundColor
        {
            set
            {
                _backgroundColor = value;
            }
            get
            {
                return _backgroundColor;
            }
        }

        public PelnoDor BorderColor
        {
            set
            {
                _borderColor = value;
            }
            get
            {
                return _borderColor;
            }
        }

        public PelnoDor ProgressColor
        {
            set
            {
                _progressColor = value;
            }
            get
            {
                return _progressColor;
            }
        }

        //Implementing abstract methods

        public override void SetAlpha(int alpha)
        {
            
        }

        public override void SetColorFilter(ColorFilter colorFilter)
        {
            
        }

        public override int Opacity
        {
            get 
            {
                return (int) Format.Rgba8888;
            }
        }
    }
}
