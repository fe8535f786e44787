/*
 * Draws a two-line chevron whose tip slides between the bottom and the top of the view. AnimateUp
 * and AnimateDown set the direction and start a ValueAnimator that writes a 0-to-1 progress into
 * _destination and invalidates on each frame. OnDraw turns that progress into the tip's height.
 * SetDirection sets the progress straight to 1. The paint is built in the constructor from the
 * styled stroke width, and Color updates it in place.
 */
using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;

namespace Gandalf.Droid.Shared.Graphics
{
    /// <summary>
    /// Gives the Java peer the name UpDownArrowView, so layout XML can refer to the view by that
    /// name.
    /// </summary>
    [global::Android.Runtime.Register ("UpDownArrowView")]
    public class UpDownArrowView : View
    {
        private int viewWidth;
        private int viewHeight;
        private Paint _paintSimple;
        private float  _strokeWidth;
        /// <summary>
        /// Progress from the start pose (0) to the final pose (1) of the current direction. Before
        /// any call it is 0 with _up true, so the tip sits at the bottom.
        /// </summary>
        private float _destination;
        private float _yValue;
        private bool _up = true;
        private Color _color = Color.Blue;
        private ValueAnimator animation;

        /// <summary>
        /// Read only when an animation is created, so a change affects the next animation, not the
        /// one already running.
        /// </summary>
        public long AnimationDuration {
            get
            {
                return _animationDuration;
            }

            set
            {
                _animationDuration = value;
            }
        }

        public Color Color
        {
            get
            {
                return _color;
            }

            set
            {
                _color = value;
                if (_paintSimple != null)
                {
                    _paintSimple.Color = _color;
                }
            }
        }

        private long _animationDuration = 300;

        public UpDownArrowView(Context context) : base(context)
        {
            Initialize(context, null, 0);
        }

        public UpDownArrowView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context, attrs, 0);
        }

        public UpDownArrowView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context, attrs, defStyle);
        }

        private void Initialize(Context context, IAttributeSet attrs, int defStyle)
        {
            // Index 0 of the UpDownArrow styleable is the stroke width, defaulting to 8 px.
            var a = Context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.UpDownArrow, 0, 0);

            _strokeWidth = a.GetDimension(0, 8);

            a.Recycle();

            SetupPaint();
        }

        private void SetupPaint()
        {
            _paintSimple = new Paint
            {
                AntiAlias = true,
                Dither = true,
                StrokeWidth = _strokeWidth
            };

            _paintSimple.SetStyle(Paint.Style.Stroke);

            _paintSimple.Color = _color;
        }

        public void AnimateUp()
        {
            _up = true;
            AnimateArrow();
        }

        public void AnimateDown()
        {
            _up = false;
            AnimateArrow();
        }

        /// <summary>
        /// Jumps straight to the final pose without animating.
        /// </summary>
        public void SetDirection(bool up)
        {
            _up = up;
            _destination = 1;
            Invalidate();
        }
        private void AnimateArrow()

        {
            // A running animation is cancelled so two animators don't write _destination at once.
            if (animation != null)
            {
                animation.Cancel();
            }

            // Always starts from 0, so reversing mid-animation jumps the tip to the start of the
            // new direction rather than continuing from where it was.
            animation = ValueAnimator.OfFloat(new[]{0f, 1f});
            animation.SetDuration(AnimationDuration);
            animation.Update += (sender, e) =>
            {
                var anim = sender as ValueAnimator;
                _destination = (float) anim.AnimatedValue;
                Invalidate();
            };
            animation.Start();
        }


        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // Sizes are taken from the specs as they are, whatever their mode.
            viewWidth = MeasureSpec.GetSize (widthMeasureSpec);
            viewHeight = MeasureSpec.GetSize (heightMeasureSpec);
            _yValue = _strokeWidth / 2;
            SetMeasuredDimension (viewWidth, viewHeight);
        }

        protected override void OnDraw (Canvas canvas)
        {
            // Insetting by half the stroke keeps the line caps inside the view; with height 40 and
            // stroke 8 the tip moves between y 4 and 36.
            var yPosUp = _up ? viewHeight - _strokeWidth / 2 : _strokeWidth / 2;
            var yPosDown = !_up ? viewHeight - _strokeWidth / 2 : _strokeWidth / 2;

            // With height 40, stroke 8 and _up true, yPosUp is 36 and yPosDown is 4. At progress
            // 0.25 the tip is at 0.25*4 + 0.75*36 = 28.
            _yValue = _destination * yPosDown + (1 - _destination) * yPosUp;
            //paint the arrow
            canvas.DrawLine (_strokeWidth / 4, viewHeight / 2, viewWidth / 2 + _strokeWidth / 4, _yValue, _paintSimple);
            // The two lines end a quarter stroke either side of the centre, so they overlap by
            // half a stroke width at the tip.
            canvas.DrawLine (viewWidth - _strokeWidth / 4, viewHeight / 2, viewWidth / 2 - _strokeWidth / 4, _yValue, _paintSimple);
        }
    }
}
