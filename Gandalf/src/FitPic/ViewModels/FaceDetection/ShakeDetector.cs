/*
 * Detects steadiness by feeding samples into a running average and restarting it whenever a sample
 * deviates too far. SamplesApproved becomes true only after the sampler reports a full range.
 */
using System;
using Gandalf.Utils;

namespace Gandalf.FitPic.ViewModels.FaceDetection
{
    public class ShakeDetector
    {
        private readonly float _threshold;
        private readonly RunningAverageSampler _runningAverage;

        public bool SamplesApproved => _runningAverage.HasFullSampleRange;

        public ShakeDetector(int size, float threshold)
        {
            _runningAverage = new RunningAverageSampler(size);
            _threshold = threshold;
        }

        public void Sample(float value)
        {
            _runningAverage.Sample(value);

            // The deviation is relative to the average, which already includes this sample.
            if (Math.Abs(_runningAverage.Average - value) / _runningAverage.Average > _threshold)
            {
                _runningAverage.Reset();
            }
        }
    }
}
