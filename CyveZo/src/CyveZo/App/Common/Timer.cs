using System;
using System.Threading;

namespace CyveZo.App.Common
{
    /// <summary>
    /// A one-shot timer: timerExpired is raised once the interval has passed after StartTimer
    /// (or Restart), unless StopTimer came first. The event is raised on the synchronization
    /// context the timer was started on, when there is one.
    /// </summary>
    public class Timer : IDisposable
    {
        private readonly object _sync = new object();
        private readonly TimeSpan _interval;
        private System.Threading.Timer _timer;
        private SynchronizationContext _context;
        private int _generation;

        public Timer(TimeSpan interval)
        {
            _interval = interval;
        }

        public event EventHandler timerExpired;

        public bool TimerRunning
        {
            get
            {
                lock (_sync)
                {
                    return _timer != null;
                }
            }
        }

        public void StartTimer()
        {
            lock (_sync)
            {
                if (_timer != null)
                    return;
                _context = SynchronizationContext.Current;
                var generation = ++_generation;
                _timer = new System.Threading.Timer(_ => Expired(generation), null, _interval, Timeout.InfiniteTimeSpan);
            }
        }

        public void StopTimer()
        {
            lock (_sync)
            {
                _generation++;
                _timer?.Dispose();
                _timer = null;
            }
        }

        /// <summary>
        /// Starts the interval again from now.
        /// </summary>
        public void Restart()
        {
            StopTimer();
            StartTimer();
        }

        public void Dispose() => StopTimer();

        private void Expired(int generation)
        {
            SynchronizationContext context;
            lock (_sync)
            {
                // A stop or restart after this tick was scheduled cancels it.
                if (generation != _generation)
                    return;
                _timer?.Dispose();
                _timer = null;
                context = _context;
            }

            // A stop or restart before the posted tick runs cancels it too.
            if (context != null)
                context.Post(_ => { if (generation == Volatile.Read(ref _generation)) timerExpired?.Invoke(this, EventArgs.Empty); }, null);
            else
                timerExpired?.Invoke(this, EventArgs.Empty);
        }
    }
}
