/*
 * Sums two sine waves pinned at both edges: a large forward swell and a small backward-moving
 * ripple.
 */
namespace Gandalf.ViewModels.FineTuning
{
    class OceanAnimation : TSGNatureAnimation
    {
        public override float AnimatedValue(float x)
        {
            return SinEffect(Time, x, 0.168f, 0.31f, 0.4f, true, true) +
                SinEffect(Time, x, 0.024f, 0.138f, -0.04f, true, true);
        }
    }
}
