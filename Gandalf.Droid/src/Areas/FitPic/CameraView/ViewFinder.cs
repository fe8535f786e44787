/*
 * Draws a camera overlay that darkens everything but a round window. A full-size black background
 * sits under a white circle view that is square, 75% of the width wide, with a vertical bias of
 * 0.2. DispatchDraw clips out a circle matching the inside of the ring, so whatever lies beneath
 * shows through the hole. SetState switches between Searching (dim background, pulsing ring) and
 * Locked (darker background, ring settles at scale 1). Each changed layout recomputes the ring's
 * centre in pixels and as fractions of this view.
 */
using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Interpolator.View.Animation;
using Drawing = System.Drawing;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Helpers.Graphics;
using System.Diagnostics.CodeAnalysis;

namespace Gandalf.Droid.Areas.FitPic.CameraView
{
    internal sealed class ViewFinder : ConstraintLayout, ValueAnimator.IAnimatorUpdateListener
    {
        /// <summary>
        /// Circle width as a fraction of this view's width; CenterY is the circle's vertical bias.
        /// </summary>
        public const float Size = 0.75f;

        public const float CenterY = 0.2f;

        private const float SearchingAlpha = 0.3f;

        private const float FaceCenteredAlpha = 0.8f;

        private const float PulseScale = 1.1f;

        private const int PulseTime = 1200;

        private readonly Path _path = new Path();

        /// <summary>
        /// Ring stroke width in pixels.
        /// </summary>
        private readonly int _strokeSize;

        private View _background;

        private View _circle;

        private State _state;

        private Drawing.Point _center;

        public ViewFinder([NotNull] Context context)
            : base(context)
        {
            // Converts 6 dp to pixels, for example 18 px at a density of 3.
            _strokeSize = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 6, Resources.DisplayMetrics);

            CreateViews(context);
            SetupDrawables();
            SetupConstraints();
        }

        [NotNull]
        internal Drawing.PointF NormalizedCenter { get; private set; }

        internal void SetState(State state)
        {
            _state = state;
            AnimateBackground();
            AnimateCircle();
        }

        private float GetCircleRadius()
        {
            // Uses ScaleX so the hole follows the pulse. Example: width 600, scale 1.1, stroke 18
            // gives 600 x 1.1 x 0.5 - 18 = 312.
            return _circle.Width * _circle.ScaleX * 0.5f - _strokeSize;
        }

        private Drawing.Point GetCircleCenter()
        {
            // Adding 0.5 before the int cast rounds half-widths up, for example 601 px gives 301.
            var left = _circle.Left + (int)((_circle.Width * 0.5f) + 0.5f);
            var top = _circle.Top + (int)((_circle.Height * 0.5f) + 0.5f);

            return new Drawing.Point(left, top);
        }

        private void CalculateCenter()
        {
            _center = GetCircleCenter();
            // Example: a centre of (540, 700) in a 1080 x 1920 view gives (0.5, about 0.365).
            NormalizedCenter = new Drawing.PointF((float)_center.X / (float)Width, (float)_center.Y / (float)Height);
        }

        public void OnAnimationUpdate(ValueAnimator animation)
        {
            // Each frame of the circle's animation redraws this view, so the clipped hole tracks
            // the ring's scale.
            Invalidate();
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            base.OnLayout(changed, left, top, right, bottom);
            // Skips the recalculation when the bounds are unchanged.
            if (!changed)
            {
                return;
            }

            CalculateCenter();
        }

        protected override void DispatchDraw(Canvas canvas)
        {
            _path.Reset();

            var circleRadius = GetCircleRadius();

            // The hole extends one pixel past the computed inner radius. Clipping before
            // base.DispatchDraw keeps both children from drawing inside it.
            _path.AddCircle(_center.X, _center.Y, circleRadius + 1f, Android.Graphics.Path.Direction.Cw);
            canvas.ClipOutPath(_path);

            base.DispatchDraw(canvas);
        }

        private void AnimateBackground()
        {
            var animation = _background.Animate();
            // Searching uses 0.3; any other state uses 0.8.
            var alpha = _state == State.Searching ? SearchingAlpha : FaceCenteredAlpha;
            animation.Alpha(alpha);
        }

        private void AnimateCircle()
        {
            var animation = _circle.Animate();
            animation.SetUpdateListener(this);

            if (_state == State.Searching)
            {
                PulsatingCircle(animation);
            }
            else if (_state == State.Locked)
            {
                LockCircle(animation);
            }
        }

        private void PulsatingCircle(ViewPropertyAnimator animation)
        {
            // The callback requests another pulse only while the state is still Searching, so
            // after SetState(Locked) the pulses stop repeating.
            animation.Scale(PulseScale, 1, PulseTime, new FastOutSlowInInterpolator(), () =>
            {
                if (_state == State.Searching)
                {
                    PulsatingCircle(animation);
                }
            });
        }

        private static void LockCircle(ViewPropertyAnimator animation)
        {
            // Settles the ring to scale 1 over 300 ms with deceleration.
            animation.Scale(1f, null, 300, new DecelerateInterpolator(), null);
        }

        private void CreateViews(Context context)
        {
            _background = new View(context)
            {
                Id = GenerateViewId(),
                LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent),
            };
            _circle = new View(context)
            {
                Id = GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, 0),
            };

            // Adding the background first puts the circle on top of it.
            AddView(_background);
            AddView(_circle);
        }

        private void SetupDrawables()
        {
            _background.Background = new ColorDrawable(Color.Black);
            _circle.Background = AndroidDrawables.Circle(null, _strokeSize, (int)Color.White);
        }

        private void SetupConstraints()
        {
            var set = new ConstraintSet();
            // Clone copies the children's current constraints, so the circle's constraints are
            // added to them rather than replacing them.
            set.Clone(this);
            ConstrainCircle(set);
            set.ApplyTo(this);
        }

        private void ConstrainCircle(ConstraintSet set)
        {
            set.Connect(_circle.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            set.Connect(_circle.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);
            set.Connect(_circle.Id, ConstraintSet.Top, ConstraintSet.ParentId, ConstraintSet.Top);
            set.Connect(_circle.Id, ConstraintSet.Bottom, ConstraintSet.ParentId, ConstraintSet.Bottom);
            set.SetDimensionRatio(_circle.Id, "1");
            set.ConstrainPercentWidth(_circle.Id, Size);
            set.SetVerticalBias(_circle.Id, CenterY);
        }

        /// <summary>
        /// Searching is the default, because the first member is the default value of _state.
        /// </summary>
        internal enum State
        {
            Searching,

            Locked,
        }
    }
}
