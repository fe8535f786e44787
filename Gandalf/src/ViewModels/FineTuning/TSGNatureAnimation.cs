/*
 * Base for waveform animations. PrepareAnimation must run before AnimatedValue to record the
 * volume and the seconds elapsed since a shared start time. Subclasses combine SinEffect and
 * CircEffect into a height for each horizontal position. Pin shapes each effect's envelope across
 * the width.
 */
using System;

namespace Gandalf.ViewModels.FineTuning
{
    public abstract class TSGNatureAnimation
    {
        protected float Volume { get; set; }
        protected float Time { get; set; }

        /// <summary>
        /// Static, so every animation measures time from the same moment, when the type is first
        /// initialised.
        /// </summary>
        private static readonly DateTime StartDate = DateTime.Now;

        public virtual void PrepareAnimation(float volume = 1)
        {
            Volume = volume;
            // Time is in seconds, although the effect methods name the parameter timeMS.
            Time = (float)(DateTime.Now.Subtract(StartDate).TotalMilliseconds / 1000f);
        }

        public abstract float AnimatedValue(float x);

        /// <summary>
        /// Envelope over position 0 to 1. The left half ramps from 0 to 1 if pinLeft and stays 1
        /// otherwise; the right half ramps from 1 to 0 if pinRight and stays 1 otherwise. Position
        /// 0.25 pinned left gives 0.5.
        /// </summary>
        protected float Pin(float position, bool pinLeft, bool pinRight)
        {
            var ret = position * 2;

            if (ret < 1f)
            {
                if (!pinLeft)
                {
                    ret = 1;
                }
            }
            else if (ret > 1f)
            {
                if (pinRight)
                {
                    ret = 2 - ret;
                }
                else
                {
                    ret = 1;
                }
            }

            return ret;
        }

        protected float SinEffect(float timeMS, float position, float amplitude, float waveWidth, float waveSpeed, bool pinLeft, bool pinRight)
        {
            // One period spans 2 * waveWidth in position; waveSpeed counts cycles per second, with
            // positive values moving crests toward larger positions.
            return Pin(position, pinLeft, pinRight) * amplitude * (float)Math.Sin(position * Math.PI / waveWidth - waveSpeed * timeMS * Math.PI * 2);
        }

        protected float CircEffect(float timeMS, float position, float amplitude, float waveWidth, float waveSpeed, bool pinLeft, bool pinRight)
        {
            // Builds half-ellipse arcs 2 * waveWidth wide and amplitude high, shifted by waveSpeed
            // * time. pm flips sign every 2 * waveWidth so arcs alternate above and below zero.
            var s = waveSpeed * timeMS;
            var p = position - s;

            var x2 = waveWidth * 2;
            var x4 = x2 * 2;

            var A2 = amplitude * amplitude;
            var x22 = waveWidth * waveWidth;

            var pm = Math.Sign(Math.Abs(p % x4) - x2);
            var y = (float)Math.Sqrt(A2 - Math.Pow(Math.Abs(p % x2) - waveWidth, 2) * A2 / x22);

            return Pin(position, pinLeft, pinRight) * pm * y;
        }
    }
}
