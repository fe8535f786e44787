/*
 * Keeps a mean of float samples that is exact until length samples have arrived, then becomes an
 * exponentially weighted average in which each new sample carries weight 1/length.
 */
namespace Gandalf.Utils
{
    public class RunningAverageSampler
    {
        private readonly int _length;
        public float Average { get; private set; }
        private int _samples;
        public bool HasFullSampleRange => _samples >= _length;

        public RunningAverageSampler(int length)
        {
            _length = length;
        }

        public void Reset()
        {
            _samples = 0;
            Average = 0.0f;
        }

        public void Sample(float value)
        {
            // For example, with length 4, once full, an average of 10 and a new sample of 14 give
            // 10*3/4 + 14/4 = 11.
            if (_samples != _length) _samples++;
            Average = CalculateRunningAverage(value, _samples, Average);
        }

        private static float CalculateRunningAverage(float value, int samples, float currentAverage)
        {
            return (currentAverage * (samples - 1) / samples) + (value / samples);
        }
    }
}
