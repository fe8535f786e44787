/*
 * Drives a sine wave whose height steps through five equal phases of a 17-second cycle before
 * being scaled down for drawing.
 */
namespace Gandalf.ViewModels.FineTuning
{
    class CalmingWavesAnimation : TSGNatureAnimation
    {
        private float waveHeight;

        public override void PrepareAnimation(float volume = 1)
        {
            base.PrepareAnimation(volume);

            // Each phase rescales dim to 0–1: hold 11, rise to 34, fall to 11, rise to 43, fall to
            // 11. Example: dim 0.3 becomes 0.5 in the second phase, giving 11 + 11.5 = 22.5.
            var dim = (Time % 17) / 17;

            if (dim < 0.2)
            {
                dim /= 0.2f;
                waveHeight = 11;
            }
            else if (dim < 0.4)
            {
                dim -= 0.2f;
                dim /= 0.2f;
                waveHeight = 11f + dim * 23f;
            }
            else if (dim < 0.6)
            {
                dim -= 0.4f;
                dim /= 0.2f;
                waveHeight = 34 - dim * 23;
            }
            else if (dim < 0.8)
            {
                dim -= 0.6f;
                dim /= 0.2f;
                waveHeight = 11 + dim * 32;
            }
            else
            {
                dim -= 0.8f;
                dim /= 0.2f;
                waveHeight = 43 - dim * 32;
            }
        }

        public override float AnimatedValue(float x)
        {
            return SinEffect(Time, x, waveHeight / 250f, 0.5f, 0.4f, false, false);
        }
    }
}
