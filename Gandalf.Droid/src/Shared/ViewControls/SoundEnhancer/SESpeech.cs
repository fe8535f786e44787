/*
 * Animated gauge for a speech setting: a fan-shaped sector rising from the bottom centre, whose
 * width follows the model's value, drawn over a fixed full-width background sector. Concentric
 * rings drift inside the sector. Layout builds the background path once per layout pass.
 * DrawAnimation rebuilds the foreground sector each frame from Model.Value, clips to it and draws
 * the rings. When the model's automatic mode is on, values above a threshold switch to a timed
 * pulsing level instead of the raw value. Initialize reads Model while the constructor runs.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Gandalf.Droid.Extensions;
using Gandalf.Views.SoundEnhancer;
using System;

namespace Gandalf.Droid.Shared.ViewControls.SoundEnhancer
{
    public class SESpeech : SEAnimation<SpeechModel>
    {
        public SESpeech(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Initialize();
        }

        public SESpeech(Context context) : base(context)
        {
            Initialize();
        }

        public SESpeech(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public SESpeech(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize();
        }

        public SESpeech(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Initialize();
        }

        public void Initialize()
        {
            backgroundPaint = new Paint();
            backgroundPaint.Color = Color.Black;
            backgroundPaint.AntiAlias = false;
            backgroundPaint.SetStyle(Paint.Style.Fill);
            // BackgroundAlpha is a 0–1 fraction scaled to 0–255, so 0.5 gives 127.
            backgroundPaint.Alpha = (int)((float)byte.MaxValue * Model.BackgroundAlpha);

            foregrondPaint = new Paint();
            foregrondPaint.Color = SharedThemeManager.DarkTheme.Brand.ToDroidColor(1f);
            foregrondPaint.AntiAlias = false;
            foregrondPaint.SetStyle(Paint.Style.Fill);

            workingPath = new Path();
            backgroundPath = new Path();

            highlightStrokePaint = new Paint();
            highlightStrokePaint.AntiAlias = true;
            // Highlight rings are twice Model.StrokeWidth wide and the shadow rings beneath them
            // four times as wide. Neither width is scaled by density.
            highlightStrokePaint.StrokeWidth = 2 * Model.StrokeWidth;
            highlightStrokePaint.Alpha = (int)(Model.StrokeAlpha * 255);
            highlightStrokePaint.SetStyle(Paint.Style.Stroke);
            highlightStrokePaint.Color = SharedThemeManager.DarkTheme.BrandAlternate.ToDroidColor(1f);

            backgroundStrokePaint = new Paint();
            backgroundStrokePaint.AntiAlias = true;
            backgroundStrokePaint.StrokeWidth = 4 * Model.StrokeWidth;
            backgroundStrokePaint.SetStyle(Paint.Style.Stroke);
            // Black at alpha 40 of 255, a faint shadow under each highlight ring.
            backgroundStrokePaint.Color = new Color(0, 0, 0, 40);
        }

        /// <summary>
        /// Records whether the previous frame was above the automatic threshold, so the pulse start
        /// time is captured only on the frame where the value first crosses it.
        /// </summary>
        bool crossed = false;

        Paint backgroundPaint;
        Paint foregrondPaint;
        Paint highlightStrokePaint;
        Paint backgroundStrokePaint;

        Path backgroundPath;
        Path workingPath;

        internal override string ModelJsonResourceName
        {
            get
            {
                return "Gandalf.Resources.speech.json";
            }
        }

        /// <summary>
        /// Start time of the current pulse, reset each time the value crosses above the threshold.
        /// </summary>
        DateTime dt = DateTime.Now;

        public override void Layout(int l, int t, int r, int b)
        {
            base.Layout(l, t, r, b);

            int centerX = Width / 2;
            int bottom = Height;
            float maxAngle = Model.MaxAngle;
            float radiusOval = Height * 0.95f;
            float radiusCenter = Height * 0.1f;
            // Outer radius is 0.95 of the height and inner radius 0.1, both centred on the bottom
            // middle. Angles run clockwise from 3 o'clock, so -90 points straight up and the sweep
            // is centred on vertical; maxAngle 90 spans -135 to -45. The second arc runs backwards
            // along the inner circle, and ArcTo without forceMoveTo joins the arcs with straight
            // edges into a ring segment.
            backgroundPath.Reset();
            backgroundPath.MoveTo(centerX, bottom);
            backgroundPath.ArcTo(centerX - radiusOval, bottom - radiusOval, centerX + radiusOval, bottom + radiusOval, -maxAngle / 2 - 90, maxAngle, false);
            backgroundPath.ArcTo(centerX - radiusCenter, bottom - radiusCenter, centerX + radiusCenter, bottom + radiusCenter, (-maxAngle / 2) - 90 + maxAngle, -maxAngle, false);
        }

        internal override void DrawAnimation(Canvas canvas)
        {
            // The current position within one Model.Time cycle, as a fraction from 0 up to but not
            // including 1.
            float animTime = (float)((Time % (int)Model.Time) / Model.Time);

            canvas.Save();
            int centerX = Width / 2;
            int bottom = Height;
            float level = Model.Value;

            if (Model.HasAutomatic)
            {
                // The threshold maps to a full level of 1, so a Value half the threshold gives a
                // level of 0.5.
                level = level / 0.82500005f;
                if (Model.Value > 0.82500005f)
                {
                    if (!crossed)
                    {
                        crossed = true;
                        dt = DateTime.Now;
                    }

                    float time = (float)DateTime.Now.Subtract(dt).TotalMilliseconds;
                    // Milliseconds since the crossing are folded into a 6-second period and
                    // shifted into -1..0. The level |1.125·cos(2πt)| then starts at 1.125 and
                    // falls to 0 at 1.5 s and 4.5 s.
                    time = (time % 6000) / 6000 - 1;
                    level = (float)Math.Abs(1.125f * (float)(Math.Cos(2 * Math.PI * time)));

                }
                else
                {
                    // Dropping below the threshold resets the flag, so the next crossing restarts
                    // the pulse from its peak.
                    crossed = false;

                }
            }


            float maxAngle = Model.MaxAngle;

            float radiusOval = Height * 0.95f;
            float radiusCenter = Height * 0.1f;

            canvas.DrawPath(backgroundPath, backgroundPaint);

            workingPath.Reset();

            float minAngle = Model.MinAngle;

            // Level 1 narrows the sector to minAngle and level 0 widens it to maxAngle. With
            // minAngle 20 and maxAngle 100, level 0.5 gives 60, and a pulse level of 1.125 gives
            // 10, below minAngle.
            float currentAngle = minAngle + (1.0f - level) * (maxAngle - minAngle);

            workingPath.Reset();
            workingPath.MoveTo(centerX, bottom);
            workingPath.ArcTo(centerX - radiusOval, bottom - radiusOval, centerX + radiusOval, bottom + radiusOval, -currentAngle / 2 - 90, currentAngle, false);

            workingPath.ArcTo(centerX - radiusCenter, bottom - radiusCenter, centerX + radiusCenter, bottom + radiusCenter, (-currentAngle / 2) - 90 + currentAngle, -currentAngle, false);
            canvas.DrawPath(workingPath, foregrondPaint);
            // The clip limits the rings below to the foreground sector and is undone by the
            // Restore at the end.
            canvas.ClipPath(workingPath);

            if (Model.StrokeAlpha > 0 && Model.Radius != 0)
            {

                // Rings are spaced 1/27 of the outer radius apart.
                var inc = radiusOval / 27;

                if (inc < 0)
                    animTime = 1 - animTime;

                // The ring centre moves to the fraction of the view height set by
                // Model.SoundCenter, while the sector stays anchored at the true bottom.
                bottom = (int)(bottom * Model.SoundCenter);

                float rad = radiusCenter;

                while (rad < radiusOval)
                {
                    // As animTime goes from 0 to 1, each ring's radius shrinks from rad + inc to
                    // rad. The rings drift inward, and the pattern lines up again at the start of
                    // each cycle.
                    float localRad = rad + inc * (1 - animTime);
                    canvas.DrawOval(centerX - localRad, bottom - localRad, centerX + localRad, bottom + localRad, backgroundStrokePaint);
                    // Each highlight ring sits one shadow stroke width outside its shadow ring.
                    localRad += backgroundStrokePaint.StrokeWidth;
                    canvas.DrawOval(centerX - localRad, bottom - localRad, centerX + localRad, bottom + localRad, highlightStrokePaint);

                    rad += inc;
                }
            }
            canvas.Restore();
        }
    }
}
