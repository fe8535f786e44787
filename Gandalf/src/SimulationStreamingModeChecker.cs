/*
 * Simulates streaming-mode detection by returning whatever a delegate supplied by the caller
 * reports.
 */
using Gandalf.ROS;
using System;
using System.Threading.Tasks;

namespace Gandalf
{
    public class SimulationStreamingModeChecker : IStreamingModeChecker
    {
        public SimulationStreamingModeChecker(Func<bool> isInStreamingModeFunc)
        {
            IsInStreamingModeFunc = isInStreamingModeFunc;
        }

        private Func<bool> IsInStreamingModeFunc { get; }

        public Task<bool> IsInStreamingModeAsync()
        {
            // The delegate runs on every call, synchronously. An exception it throws comes out of
            // this method directly instead of inside the task.
            return Task.FromResult(IsInStreamingModeFunc.Invoke());
        }
    }
}
