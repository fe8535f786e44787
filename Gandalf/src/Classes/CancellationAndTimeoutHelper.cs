/*
 * Awaits a task against a deadline and, if asked, against the cloud becoming unavailable, and
 * turns whichever finishes first into a result or an exception. If the task wins, its value is
 * returned, or its exception is rethrown when it faulted. If the deadline wins, TimeoutException
 * is thrown. If the network watcher wins, NoNetworkException is thrown. On either failure path the
 * optional cts is cancelled, but the task itself keeps running unless it observes that source. An
 * OperationCanceledException raised anywhere inside, including by the task, is rethrown as
 * TimeoutException.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CyveZo.App.Common;
using CyveZo.App.Common.Logging;
using CyveZo.App.Cloud;

namespace Gandalf.Classes
{
    public static class CancellationAndTimeoutHelper
    {
        private static readonly ILogger logger = LogProvider.LogManager.GetLogger(typeof(CancellationAndTimeoutHelper));
        public static async Task<T> Run<T>(Task<T> task, TimeSpan timeout, CancellationTokenSource cts = null, bool requiresNetwork = false)
        {
            try
            {
                Task result = null;
                Task networkTask = null;
                if (requiresNetwork)
                {
                    // This source is local to the watcher and is cancelled right after the race,
                    // so the poller stops at its next 200 ms tick.
                    var pollCts = new CancellationTokenSource();
                    networkTask = Task.Run(async () =>
                    {
                        var cm = await Singleton.Get<ICloudManager>();
                        // Polls every 200 ms while the cloud reports available. The loop ends, and
                        // the watcher task completes, as soon as availability drops. Example: with
                        // a 5 s timeout and the cloud dropping at 1 s, the watcher wins at about
                        // 1.2 s.
                        do
                        {
                            await Task.Delay(200);
                        }
                        while (cm.IsCloudAvailable && !pollCts.IsCancellationRequested);
                        // A cancelled poll means the race was already decided, so only a real loss
                        // of network is logged.
                        if (!pollCts.IsCancellationRequested)
                        {
                            logger.Warn($"Bailing out, no network");
                        }

                    });
                    result = await Task.WhenAny(task, Task.Delay(timeout), networkTask);
                    pollCts.Cancel();
                }
                else
                {
                    result = await Task.WhenAny(task, Task.Delay(timeout));
                }

                if (result == networkTask)
                {
                    if (cts != null)
                    {
                        cts.Cancel();
                    }
                    throw new NoNetworkException();
                }
                if (result == task)
                {
                    // The task has already completed, so this await returns its value at once, or
                    // rethrows its exception.
                    return await task;
                }
                else
                {
                    if (cts != null)
                    {
                        cts.Cancel();
                    }
                    throw new TimeoutException();
                }
            }
            catch (OperationCanceledException)
            {
                // This also catches cancellation coming from the task, for example one tied to
                // cts, and reports it as a timeout.
                throw new TimeoutException();
            }
        }
    }
}
