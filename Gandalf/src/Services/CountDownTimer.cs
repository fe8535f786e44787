using System;
using System.Threading.Tasks;

namespace Gandalf.Services
{
    /// <summary>
    /// Accurate timer
    /// </summary>
    public class CountDownTimer
    {
        /// <summary>
        /// Invoked each time the timer elapses.  First parameter is the total duration that has passed in the timer execution.  Second parameter is whether the timer has completed as part of the duration.  ElapseAction will not be invoked if timer is stopped for any reason.
        /// </summary>
        public CountDownTimer(TimeSpan duration, TimeSpan interval, Action<TimeSpan, bool> elapseAction)
        {
            this.duration = duration;
            this.elapseAction = elapseAction;
            this.interval = interval;
        }

        /// <summary>
        /// Start the timer
        /// </summary>
        public void Start()
        {
            // Start resets the countdown and launches a new loop; any loop already running
            // exits at its next wake-up.
            completed = false;
            elapseCount = duration;
            StartCounter();
        }


        /// <summary>
        /// Stop the timer
        /// </summary>
        public void Stop()
        {
            // Also makes any tick that is still pending return early, because completed is set
            // below.
            elapseCount = TimeSpan.MinValue;

            // indicates that timer is stopped/canceled
            completed = true;
        }

        async private Task StartCounter()
        {
            // Each loop pass waits one interval and then ticks. Because of this the first callback
            // comes one interval after Start, never at time zero.
            var run = ++generation;
            while (!completed && run == generation)
            {
                await Task.Delay(interval);

                if (run != generation)
                {
                    break;
                }

                OnTimerElapsed();
            }
        }

        /// <summary>
        /// Method called when the timer elapses normally
        /// </summary>
        private void OnTimerElapsed()
        {
            if (completed)
            {
                return;
            }

            // Example: duration 10s and interval 3s give ticks at 3, 6, 9 and 12s. The last tick
            // reports 12s elapsed with completed true, so the reported value can overshoot the
            // duration.
            elapseCount -= interval;

            completed = elapseCount.TotalSeconds <= 0;

            var actualDuration = duration - elapseCount;

            elapseAction(actualDuration, completed);

            if (completed)
            {
                Stop();
            }
        }

        // The total duration of the timer
        private readonly TimeSpan duration;

        // The interval at which the timer will invoke the elapseAction
        private readonly TimeSpan interval;

        // Delegate that is called each tick of the timer
        private readonly Action<TimeSpan, bool> elapseAction;

        // The current duration
        private TimeSpan elapseCount;

        // Used to indicate that the timer has completed its duration
        private bool completed;

        // Identifies the most recently started loop
        private int generation;
    }
}
