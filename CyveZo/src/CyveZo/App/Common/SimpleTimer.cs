using System;
using System.Threading;

namespace CyveZo.App.Common
{
    /// <summary>
    /// Calls the callback once with the given state after the interval (in milliseconds), on a
    /// thread-pool thread, unless it is disposed first.
    /// </summary>
    public class SimpleTimer : IDisposable
    {
        private readonly object sync = new object();
        private System.Threading.Timer timer;

        public SimpleTimer(TimerCallback callback, object state, int intervalMilliseconds)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            timer = new System.Threading.Timer(_ =>
            {
                lock (sync)
                {
                    if (timer == null)
                        return;
                }
                callback(state);
            }, null, Timeout.Infinite, Timeout.Infinite);
            timer.Change(intervalMilliseconds, Timeout.Infinite);
        }

        public void Dispose()
        {
            lock (sync)
            {
                timer?.Dispose();
                timer = null;
            }
        }
    }
}
