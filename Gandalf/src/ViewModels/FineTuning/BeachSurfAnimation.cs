/*
 * Produces one sine wave that moves over time, rising from zero at the left edge and full height
 * on the right half.
 */
namespace Gandalf.ViewModels.FineTuning
{
    class BeachSurfAnimation : TSGNatureAnimation
    {
        public override float AnimatedValue(float x)
        {
            return SinEffect(Time, x, 0.472f, 0.736f, 0.3f, true, false);
        }
    }
}
