/*
 * A rising line offset by -0.3 carries a fast left-pinned ripple and a slower, reverse-moving
 * ripple pinned at both ends.
 */
namespace Gandalf.ViewModels.FineTuning
{
    class WaterCreekAnimation : TSGNatureAnimation
    {
        public override float AnimatedValue(float x)
        {
            return -0.3f + x + SinEffect(Time, x, 0.064f, 0.18f, 1.3f, true, false) +
                SinEffect(Time, x, 0.024f, 0.138f, -0.2f, true, true);
        }
    }
}
