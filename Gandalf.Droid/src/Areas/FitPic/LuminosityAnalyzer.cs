/*
 * Estimates frame brightness by averaging sampled bytes of the first image plane. It then smooths
 * that value over the last lumaAverageLength frames with a running average.
 */
using System;
using AndroidX.Camera.Core;
using Gandalf.Utils;

namespace Gandalf.Droid.Areas.FitPic
{
    public class LuminosityAnalyzer
    {
        private RunningAverageSampler _runningAverage;

        public LuminosityAnalyzer(int lumaAverageLength)
        {
            _runningAverage = new RunningAverageSampler(lumaAverageLength);
        }

        public float AnalyzeAverageLuma(IImageProxy image)
        {
            var data = GetBytes(image);

            int pixels = 0;
            // Reads every fifth byte, starting at index 5. A 1000-byte frame gives samples at 5,
            // 10, … 995.
            for (var i = 5; i < data.Length; i += 5)
            {
                pixels += data[i] & 0xFF;
            }
            // The divisor truncates (Length − 1) / 5, so for 1000 bytes it is 199, which matches
            // the 199 samples taken.
            var newValues = (int)((data.Length - 1) / 5f);
            var average = (float)pixels / newValues;

            _runningAverage.Sample(average);

            return _runningAverage.Average;
        }

        private static Span<byte> GetBytes(IImageProxy image)
        {
            var buffer = image.GetPlanes()[0];
            var byteArray = new byte[buffer.Buffer.Capacity()];
            buffer.Buffer.Get(byteArray);
            return byteArray;
        }
    }
}
