/*
 * Sends an evenly rising progress value to a callback every 40 ms until the maximum is passed or
 * Stop is called. Start sets the increment per tick from the total duration. SpeedUp, called while
 * Start is running, changes the maximum and the increment, and the running loop picks up the new
 * fields on its next tick.
 */
using System;
using System.Threading.Tasks;
using CyveZo.App.Common.Logging;

namespace Gandalf.Helpers
{
    public class ProgressSimulator
    {
        private const int RefreshRateMilliseconds = 40;
        private readonly Action<float> _updateProgress;
        private float _steps;
        private float _progress;
        private float _maxProgress;
        private bool _stopped;
        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<ProgressSimulator>();

        public void Stop()
        {
            Logger.Trace("ProgressSimulator stop called");
            // The loop sees the flag only at its next check, so a Stop during the delay still lets
            // that tick's update run.
            _stopped = true;
        }

        private float CalculateSteps(double milliseconds)
        {
            // Increment per tick: a max of 100 over 2000 ms gives 40/2000*100 = 2, about 50 ticks.
            // A duration of 0 gives infinity, so the first tick reports the max and ends.
            return ((float)RefreshRateMilliseconds / (float)milliseconds) * _maxProgress;
        }

        public ProgressSimulator(Action<float> updateProgress)
        {
            _updateProgress = updateProgress;
        }

        public async Task Start(float maxProgress, TimeSpan duration)
        {
            Logger.Trace("ProgressSimulator started");

            _maxProgress = maxProgress;
            _steps = CalculateSteps(duration.TotalMilliseconds);
            _progress = 0;
            _stopped = false;

            // With <= a value exactly at the max runs one more tick, which again reports the
            // capped max.
            while (!_stopped && _progress <= _maxProgress)
            {
                await Task.Delay(RefreshRateMilliseconds);
                _progress += _steps;
                _updateProgress(Math.Min(_progress, _maxProgress));
            }

            Logger.Trace("ProgressSimulator finished");
        }

        public void SpeedUp(float maxProgress, TimeSpan maxTimeLeft)
        {
            Logger.Trace("ProgressSimulator speed up started");
            // Remaining ms at the current rate: progress 40 of 100 at 2 per tick gives 30 ticks ×
            // 40 = 1200 ms.
            var timeLeft = (_maxProgress - _progress) / _steps * RefreshRateMilliseconds;
            var desiredTimeLeft = Math.Min(maxTimeLeft.TotalMilliseconds, timeLeft);
            _maxProgress = maxProgress;
            // The increment scales the whole new maximum, not the remaining distance: with max 100
            // and 500 ms allowed the step becomes 8, so the remaining 60 takes 8 ticks, about 320
            // ms.
            _steps = CalculateSteps(desiredTimeLeft);
            Logger.Trace("ProgressSimulator speed up finished");
        }
    }
}
