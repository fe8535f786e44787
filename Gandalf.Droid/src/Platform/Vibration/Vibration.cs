/*
 * Plays short haptic feedback through the Android vibrator for a style, or for an explicit
 * duration and amplitude. On Android 10 and above, styles map to predefined system effects. On
 * older versions they become 150 ms one-shot pulses, and the error style becomes two such pulses
 * with a 150 ms pause between them. The vibrator is fetched lazily on first use and released by
 * Dispose, and a later call fetches a new one.
 */
using System;
using System.Threading.Tasks;

using Android.Content;
using Android.OS;

using H.Mobile;
using Gandalf.Classes;


namespace Gandalf.Droid.Platform.Vibration
{
	public class Vibration : IVibration, IVibrationAdvanced, IDisposable
    {
        readonly Context _context;

        public Vibration(Context context)
        {
            _context = context;
        }

        #region IVibration & IVibrationAdvanced

        /// <inheritdoc />
        public void Vibrate(VibrationStyle style)
        {
            // Android 10+
            if (H.Mobile.Platform.IsAndroid_10_OrAbove)
            {
                var effectId = style switch
                    {
                        VibrationStyle.Light => VibrationEffect.EffectTick,
                        VibrationStyle.Error => VibrationEffect.EffectDoubleClick,
                        VibrationStyle.Heavy => VibrationEffect.EffectHeavyClick,
                        _ => VibrationEffect.EffectClick
                };
                PerformVibration(VibrationEffect.CreatePredefined(effectId));
            }
            else
            {
                if (style == VibrationStyle.Error)
                {
                    // PerformError is not awaited, so the second pulse fires about 150 ms after
                    // this method has returned.
                    PerformError();
                    return;
                }

                // 1 is the weakest and 255 the strongest amplitude, while -1 selects the device's
                // default amplitude.
                var effectAmplitude = style switch
                    {
                        VibrationStyle.Light => 1,
                        VibrationStyle.Heavy => 255,
                        _ => -1
                    };
                Vibrate(TimeSpan.FromMilliseconds(150), effectAmplitude);
            }
        }

        /// <inheritdoc />
        public void Vibrate(TimeSpan duration, int amplitude)
        {
            PerformVibration(VibrationEffect.CreateOneShot((long)duration.TotalMilliseconds, amplitude));
        }

        #endregion

        #region Additional methods

        /// <inheritdoc />
        public void Dispose()
        {
            _vibrator?.Dispose();
            _vibrator = null;
        }

        #endregion

        #region Private members

        private Vibrator? _vibrator;

        private void PerformVibration(VibrationEffect effect)
        {
            // If the vibrator has been disposed, the ObjectDisposedException is swallowed and
            // nothing plays.
            try
            {
                _vibrator ??= Vibrator.FromContext(_context);

                if (_vibrator.HasVibrator)
                {
                    _vibrator.Vibrate(effect);
                }
            }
            catch (ObjectDisposedException) { }
        }

        private async Task PerformError()
        {
            var duration = TimeSpan.FromMilliseconds(150);

            Vibrate(duration, amplitude: 255);
            await Task.Delay(duration);
            Vibrate(duration, amplitude: 255);
        }

        #endregion
    }
}
