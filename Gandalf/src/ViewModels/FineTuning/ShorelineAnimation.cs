/*
 * Tilts and swells a right-pinned sine wave, with tilt, width and height following one 5-second
 * cycle.
 */
namespace Gandalf.ViewModels.FineTuning
{
    class ShorelineAnimation : TSGNatureAnimation
    {
        private float rotation;
        private float waveWidth;
        private float waveHeight;

        public override void PrepareAnimation(float volume = 1)
        {
            base.PrepareAnimation(volume);

            float a = 5;
            var dim = (Time % a) / a;
            // dim2 is a triangle wave: 0 at cycle start, 1 at 2.5 s, 0 again at 5 s. At its peak
            // the wave is 76 high, 295 wide and tilted by 0.1.
            var dim2 = (dim < 0.5f) ? dim / 0.5f : (1 - ((dim - 0.5f) / 0.5f));

            rotation = 0.1f * dim2;
            waveWidth = 265 + (30 * dim2);
            waveHeight = 5 + (71 * dim2);
        }

        public override float AnimatedValue(float x)
        {
            // For x from 0 to 1 the tilt line runs from -rotation to +rotation.
            return -rotation + x * 2 * rotation + SinEffect(Time, x, waveHeight / 250f, waveWidth / 500, 0.4f, false, true);
        }
    }
}
