/*
 * Draws a two-segment switch on a canvas. The view is split at half its width: the selected half
 * is filled and gets a small downward pointer, the other half is outlined, and each half shows a
 * label and an optional badge circle. Values arrive through MvvmCross bindings to a
 * SegmentedViewModel, set up with DelayBind so they attach once a DataContext is assigned.
 * OnMeasure records the size and builds the Paint objects that every drawing method uses, so
 * drawing relies on a measure pass having run first. A touch-down on the unselected half flips
 * rightSelected, redraws and raises LeftPressed or RightPressed.
 */
using System;
using System.Linq.Expressions;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Views;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Gandalf.Classes;
using Gandalf.Droid.Extensions;
using Gandalf.ViewModels.Common;
using CyveZo.App.Common.Extensions;

namespace Gandalf.Droid.Shared.Graphics
{
    public class GraphicsSegmentedControl : View, IMvxBindingContextOwner
    {
        // Custom Params
        private int fontSize = 16;
        /// <summary>
        /// Label sources for the two halves; only their Text is read when drawing.
        /// </summary>
        private StringsIds leftTxt = new StringsIds();
        private StringsIds rightTxt = new StringsIds();
        private string circleTxtLeft = "";
        private string circleTxtRight = "";
        /// <summary>
        /// Assigned in setupPaints. It is used both as the CornerPathEffect radius and to size the
        /// filler rectangles at the centre seam.
        /// </summary>
        private int cornerEffect;
        private Color colorNotSelected;
        private Color colorSelected;
        private int index;
        /// <summary>
        /// Pixel inset from the canvas edges, and also the stroke width of the segment paints.
        /// </summary>
        private int strokeWidht = 4;
        /// <summary>
        /// Both the width and the height of the pointer triangle; this much height is kept free at
        /// the bottom for it.
        /// </summary>
        private int pointerWidth = 20;
        private int canvasWidth;
        private int canvasHeight;
        /// <summary>
        /// Drawing state: true draws the right half as selected. Both Index and touch input set it.
        /// </summary>
        private bool rightSelected;
        private bool circleLeft;
        private bool circleRight;

        private Paint paintRounded;
        private Paint paintRoundedNotSelected;
        private Paint paintText;
        private Paint paintNormal;
        private Context context;
        /// <summary>
        /// Set once BackColorSolid is assigned; only then is the unselected half filled rather than
        /// left as an outline.
        /// </summary>
        private bool BackColorSolidSet;
        private FontStyle fontStyle;
        private int mBackcolor;

        public GraphicsSegmentedControl(Context context)
            : base(context)
        {
            Initialize(context, null, Resource.Style.TrebleMiddleBass);
        }

        public GraphicsSegmentedControl(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Initialize(context, attrs, Resource.Style.TrebleMiddleBass);
        }

        public GraphicsSegmentedControl(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            Initialize(context, attrs, defStyle);
        }

        private void Initialize(Context mContext, IAttributeSet attrs, int defStyle)
        {
            context = mContext;
            leftTxt = new StringsIds(nameof(Resource.String.FineTuneSwitchButtonTitleFinetune));
            rightTxt = new StringsIds(nameof(Resource.String.FineTuneSwitchButtonTitleTinnitusManager));

            var a = context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.TrebleMiddleBass, 0, defStyle);
            // The selected colour comes from the styleable's attribute at index 2. The unselected
            // colour starts as gray until BackColor or BackColorSolid replaces it.
            colorSelected = a.GetColor(2, 2);
            colorNotSelected = Color.Gray;
            // Returns the TypedArray; it must not be read after this call.
            a.Recycle();
            // Created with no data context, so the delayed bindings below wait until DataContext
            // is set.
            BindingContext = new MvxAndroidBindingContext(Context, new MvxSimpleLayoutInflaterHolder(new MvxLayoutInflater(Context)), null);
            this.DelayBind(() =>
            {
                var set = this.CreateBindingSet<GraphicsSegmentedControl, SegmentedViewModel>();

                set.Bind(this).For(t => t.Color).To(m => m.TintColor);
                set.Bind(this).For(t => t.BackColorSolid).To(m => m.BackColor);
                set.Bind(this).For(t => t.FontStyle).To(m => m.FontStyle);
                // Items[0] and Items[1] feed the left and right halves, so the view model needs at
                // least two items.
                set.Bind(this).For(t => t.LeftTxt).To(m => m.Items[0].Title);
                set.Bind(this).For(t => t.RightTxt).To(m => m.Items[1].Title);
                set.Bind(this).For(t => t.CircleTxtLeft).To(m => m.Items[0].Badge.Text);
                set.Bind(this).For(t => t.CircleTxtRight).To(m => m.Items[1].Badge.Text);
                // SelectedIndex drives Index, which in turn sets rightSelected.
                set.Bind(this).For(t => t.Index).To(m => m.SelectedIndex);
                set.Apply();
            });
        }

        private void setupPaints()
        {
            // cornerEffect is assigned here and not at construction, so it stays 0 until the first
            // measure.
            cornerEffect = 12;

            paintRounded = new Paint()
            {
                AntiAlias = true,
                Dither = true,
                StrokeWidth = strokeWidht
            };

            // Filling and stroking together make the selected half a solid shape with rounded
            // edges.
            paintRounded.SetStyle(Paint.Style.FillAndStroke);
            paintRounded.StrokeCap = Paint.Cap.Round;
            paintRounded.SetPathEffect(new CornerPathEffect(cornerEffect));

            paintRoundedNotSelected = new Paint()
            {
                AntiAlias = true,
                Dither = true,
                StrokeWidth = strokeWidht
            };

            // Stroke only, which gives the unselected half an outline. The drawing methods switch
            // this paint to Fill for a moment and then back.
            paintRoundedNotSelected.SetStyle(Paint.Style.Stroke);
            paintRoundedNotSelected.StrokeCap = Paint.Cap.Round;
            paintRoundedNotSelected.SetPathEffect(new CornerPathEffect(cornerEffect));

            paintNormal = new Paint();
            paintNormal.SetStyle(Paint.Style.FillAndStroke);
            paintNormal.AntiAlias = true;
            paintNormal.StrokeWidth = strokeWidht;

            paintText = new Paint();
            paintText.SetTypeface(Typeface.SansSerif);
            paintText.Color = Color.Gray;
            paintText.SetStyle(Paint.Style.Fill);
            paintText.AntiAlias = true;
            paintText.TextAlign = Paint.Align.Left;
            // FontStyle is applied only here, so a later FontStyle change shows only after the
            // next measure.
            paintText.SetFontStyle(FontStyle, Context);
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            // The selected half is drawn second so its seam filler and pointer lie over the other
            // half's outline.
            if (rightSelected)
            {
                DrawLeftButton(canvas);
                DrawRightButton(canvas);
            }
            else
            {
                DrawRightButton(canvas);
                DrawLeftButton(canvas);
            }
        }

        private void DrawLeftButton(Canvas canvas)
        {
            var mStrokeWidth = strokeWidht;
            var p = new Path();
            // Integer half width; for example, a 401 px wide canvas gives 200.
            var middleX = canvasWidth / 2;

            paintRounded.Color = rightSelected ? colorNotSelected : colorSelected;
            paintRoundedNotSelected.Color = colorSelected;

            // Outline of the left half, inset by the stroke width: top middle, top left, bottom
            // left above the pointer strip, then bottom middle.
            p.MoveTo(middleX, mStrokeWidth);
            p.LineTo(mStrokeWidth, mStrokeWidth);
            p.LineTo(mStrokeWidth, canvasHeight - pointerWidth - mStrokeWidth);
            p.LineTo(middleX, canvasHeight - pointerWidth - mStrokeWidth);
            p.Close();

            canvas.DrawPath(p, rightSelected ? paintRoundedNotSelected : paintRounded);

            // When a solid background colour is set, the unselected left half is filled with it
            // over the outline. The shared paint is then switched back to Stroke because later
            // draws reuse it.
            if (BackColorSolidSet && rightSelected)
            {
                paintRoundedNotSelected.SetStyle(Paint.Style.Fill);
                paintRoundedNotSelected.Color = BackColorSolid;
                canvas.DrawPath(p, paintRoundedNotSelected);
                paintRoundedNotSelected.SetStyle(Paint.Style.Stroke);
            }

            if (!rightSelected)
            {
                paintNormal.Color = rightSelected ? colorNotSelected : colorSelected;
                // Covers the rounded corners that the path effect puts at the seam, spanning 2 ×
                // cornerEffect around middleX, so the selected half meets the centre line
                // squarely.
                canvas.DrawRect(middleX - cornerEffect, mStrokeWidth, middleX + cornerEffect, canvasHeight - pointerWidth - mStrokeWidth, paintNormal);

                var pT = new Path();
                // Pointer centred under the left half. With middleX 200 and pointerWidth 20, its
                // corners are at x 90 and 110 and its tip at 100, pointing down into the strip
                // kept below the segment.
                pT.MoveTo((middleX - pointerWidth) / 2, canvasHeight - pointerWidth - mStrokeWidth);
                pT.LineTo(middleX / 2, canvasHeight - mStrokeWidth);
                pT.LineTo((middleX + pointerWidth) / 2, canvasHeight - pointerWidth - mStrokeWidth);
                pT.Close();

                canvas.DrawPath(pT, paintNormal);
            }

            // Text
            paintText.Color = rightSelected ? colorSelected : colorNotSelected;

            // Right end of the centred label, without the stroke inset; the badge starts from
            // here.
            var circlePosX = (int)(middleX / 2 + (getTextLength(paintText, leftTxt.Text, fontSize)/ 2f));

            // getTextLength also sets the paint's text size, so this measurement fixes the size
            // that DrawText uses. The baseline sits at half the canvas height.
            canvas.DrawText(leftTxt.Text, mStrokeWidth + middleX / 2 - getTextLength(paintText, leftTxt.Text, fontSize) / 2f, canvasHeight / 2, paintText);

            if (circleLeft)
            {
                DrawNumberCircle(canvas, circlePosX, rightSelected ? colorSelected : colorNotSelected, circleTxtLeft);
            }
        }

        private void DrawRightButton(Canvas canvas)
        {
            var mStrokeWidth = strokeWidht;
            var p = new Path();
            var middleX = canvasWidth / 2;

            paintRounded.Color = rightSelected ? colorSelected : colorNotSelected;
            paintRoundedNotSelected.Color = colorSelected;

            // Outline of the right half, starting one stroke width to the right of the centre
            // line.
            p.MoveTo(middleX + mStrokeWidth, mStrokeWidth);
            p.LineTo(canvasWidth - mStrokeWidth, mStrokeWidth);
            p.LineTo(canvasWidth - mStrokeWidth, canvasHeight - pointerWidth - mStrokeWidth);
            p.LineTo(middleX + mStrokeWidth, canvasHeight - pointerWidth - mStrokeWidth);
            p.Close();
            canvas.DrawPath(p, rightSelected ? paintRounded : paintRoundedNotSelected);

            if (BackColorSolidSet && !rightSelected)
            {
                paintRoundedNotSelected.SetStyle(Paint.Style.Fill);
                paintRoundedNotSelected.Color = BackColorSolid;
                canvas.DrawPath(p, paintRoundedNotSelected);
                paintRoundedNotSelected.SetStyle(Paint.Style.Stroke);
            }

            if (rightSelected)
            {
                paintNormal.Color = rightSelected ? colorSelected : colorNotSelected;
                // Seam filler for the right half, running from middleX minus the stroke width to
                // middleX plus cornerEffect.
                canvas.DrawRect(middleX - mStrokeWidth, mStrokeWidth, middleX + cornerEffect, canvasHeight - pointerWidth - mStrokeWidth, paintNormal);
                var pT = new Path();
                // The same pointer as on the left, offset by middleX. With middleX 200 and
                // pointerWidth 20, the corners are at 290 and 310 and the tip is at 300.
                pT.MoveTo(middleX + (middleX - pointerWidth) / 2, canvasHeight - pointerWidth - mStrokeWidth);
                pT.LineTo(middleX + middleX / 2, canvasHeight - mStrokeWidth);
                pT.LineTo(middleX + (middleX + pointerWidth) / 2, canvasHeight - pointerWidth - mStrokeWidth);
                pT.Close();

                canvas.DrawPath(pT, paintNormal);
            }

            // Text
            paintText.Color = rightSelected ? colorNotSelected : colorSelected;
            var circlePosX = (int)(middleX + middleX / 2 + (getTextLength(paintText, rightTxt.Text, fontSize) / 2f));
            canvas.DrawText(rightTxt.Text, middleX + middleX / 2 - getTextLength(paintText, rightTxt.Text, fontSize) / 2f, canvasHeight / 2, paintText);

            if (circleRight)
            {
                DrawNumberCircle(canvas, circlePosX, rightSelected ? colorNotSelected : colorSelected, circleTxtRight);
            }
        }

        private void DrawNumberCircle(Canvas canvas, int posX, Color color, string number)
        {
            // calculate
            var circleTotalHeight = (canvasHeight - pointerWidth) / 2;
            // The circle's centre y is half the height above the pointer strip, and the radius is
            // two thirds of that using integer arithmetic. For canvasHeight 120, the centre y is
            // 50, the radius is 33, and the centre sits 49 px right of posX.
            var radius = circleTotalHeight * 2/3;
            var circleInitX = posX + 3 * radius / 2;

            paintNormal.Color = color;
            canvas.DrawCircle(circleInitX, circleTotalHeight, radius, paintNormal);

            // The number is drawn in whichever of the two colours the circle is not using.
            paintText.Color = color == colorSelected ? colorNotSelected : colorSelected;
            // Baseline sits half a radius below the centre; the text is centred horizontally by
            // its measured width.
            canvas.DrawText(number, circleInitX - getTextLength(paintText, number, fontSize) / 2f, circleTotalHeight + radius / 2, paintText);
        }

        private int GetTextHeight()
        {
            var r = new Rect();
            // Measures the right label using whatever text size the last getTextLength call left
            // on the paint.
            paintText.GetTextBounds(rightTxt.Text, 0, rightTxt.Text.Length, r);
            return r.Height();
        }

        private float getTextLength(Paint p, string txt, int fSize)
        {
            // Scales the font size by display density; for example, 16 at density 2.0 becomes 32
            // px. This size is left on the paint as a side effect.
            var scale = Resources.DisplayMetrics.Density;
            var pixels = fSize * scale;
            p.TextSize = pixels;
            return p.MeasureText(txt);
        }

        public StringsIds LeftTxt
        {
            get { return leftTxt; }
            // The label setters do not redraw; new text appears at the next draw.
            set { leftTxt = value; }
        }

        public StringsIds RightTxt
        {
            get { return rightTxt; }
            set { rightTxt = value; }
        }

        public string CircleTxtLeft
        {
            get { return circleTxtLeft; }
            set
            {
                circleTxtLeft = value;
                // Null or empty text hides the badge.
                circleLeft = !string.IsNullOrEmpty(circleTxtLeft);
                Invalidate();
            }
        }

        public string CircleTxtRight
        {
            get { return circleTxtRight; }
            set
            {
                circleTxtRight = value;
                circleRight = !string.IsNullOrEmpty(circleTxtRight);
                Invalidate();
            }
        }

        public Color Color
        {
            get { return colorSelected; }
            set
            {
                colorSelected = value;
                Invalidate();
            }
        }

        public int Index
        {
            get { return index; }
            set
            {
                index = value;
                // Index 1 selects the right half; every other value selects the left.
                rightSelected = (index == 1);
                Invalidate();
            }
        }

        public Color BackColorSolid
        {
            // Shares its colour field with BackColor. Setting it also turns on the solid fill of
            // the unselected half.
            get { return colorNotSelected; }
            set
            {
                colorNotSelected = value;
                BackColorSolidSet = true;
                Invalidate();
            }
        }

        public int BackColor
        {
            get { return mBackcolor; }
            set
            {
                mBackcolor = value;
                // Converts the int with GetColorObject into the unselected colour. Unlike
                // BackColorSolid, this does not turn on the solid fill.
                colorNotSelected = context.GetColorObject(mBackcolor);
                Invalidate();
            }
        }

        public FontStyle FontStyle
        {
            get { return fontStyle; }
            set { fontStyle = value; }
        }

        #region Bind

        // BINDING

        /// <summary>
        ///     The left pressed event.
        /// </summary>
        public event EventHandler LeftPressed;

        /// <summary>
        ///     The raise left pressed event.
        /// </summary>
        private void OnLeftPressed()
        {
            LeftPressed.Raise(this, EventArgs.Empty);
        }

        /// <summary>
        ///     The right pressed event.
        /// </summary>
        public event EventHandler RightPressed;

        /// <summary>
        ///     The raise right pressed event.
        /// </summary>
        private void OnRightPressed()
        {
            RightPressed.Raise(this, EventArgs.Empty);
        }

        #endregion

        //on user input
        public override bool OnTouchEvent(MotionEvent ev)
        {
            // Only the down action is handled, so the switch changes the moment the finger lands.
            if (ev.Action == MotionEventActions.Down)
            {
                var touchPos = ev.GetX();

                // A touch exactly on the centre line matches neither branch and changes nothing.
                if (touchPos < canvasWidth / 2)
                {
                    // Tapping the half that is already selected raises no event.
                    if (rightSelected)
                    {
                        rightSelected = false;
                        Invalidate();
                        // The index field is not updated here, so Index keeps its previous value
                        // after a tap.
                        OnLeftPressed();
                    }
                }

                else if (touchPos > canvasWidth / 2)
                {
                    if (!rightSelected)
                    {
                        rightSelected = true;
                        Invalidate();
                        OnRightPressed();
                    }
                }
            }
            // Returns true for every event so the view keeps receiving the rest of the gesture.
            return true;
        }

        //Size of control
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

            // Sizes are taken straight from the specs regardless of their mode, and the paints are
            // rebuilt on every measure.
            canvasWidth = MeasureSpec.GetSize(widthMeasureSpec);
            canvasHeight = MeasureSpec.GetSize(heightMeasureSpec);

            setupPaints();
        }

        public IMvxBindingContext BindingContext { get; set; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Removes all bindings so the view model no longer pushes values into this view.
                BindingContext.ClearAllBindings();
            }

            base.Dispose(disposing);
        }

        public virtual object DataContext
        {
            get
            {
                return BindingContext.DataContext;
            }
            set
            {
                // Setting the data context is what triggers the delayed bindings from Initialize.
                BindingContext.DataContext = value;
            }
        }

    }
}
