/*
 * Adds a gentle upward slope, a sine wave pinned at the right edge and a semicircular wave whose
 * height rises and falls over a 13-second cycle.
 */
namespace Gandalf.ViewModels.FineTuning
{
    class BreakingWavesAnimation : TSGNatureAnimation
    {
        private float wh;

        public override void PrepareAnimation(float volume = 1)
        {
            base.PrepareAnimation(volume);

            // Height climbs to 54 in the first tenth of the cycle (dim 0.05 gives 27), then falls
            // linearly back to 0 at cycle end.
            var dim = (Time % 13) / 13;

            if (dim < 0.1)
            {
                wh = dim * 540;
            }
            else
            {
                wh = 54 * (1 - ((dim - 0.1f) / 0.9f));
            }
        }

        public override float AnimatedValue(float x)
        {
            return -0.05f + (x * 0.1f) + SinEffect(Time, x, 0.172f, 0.244f, 0.3f, false, true) +
                CircEffect(Time, x, wh / 250f, 0.091f, -0.5f, true, true);
        }
    }
}
