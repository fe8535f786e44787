/*
 * Lets a task run without being awaited, and logs any exception it throws instead of letting it go
 * unobserved.
 */
using System;
using System.Threading.Tasks;
using CyveZo.App.Common.Logging;
using static CyveZo.App.Common.Logging.LogProvider;

namespace CyveZo.App.BLE.XPlatform.RemoteCommunication
{
    public static class TaskExtensions
    {
        private static readonly ILogger logger = LogManager.GetLogger(typeof(TaskExtensions));

        /// <summary>
        /// This is async void, so callers get nothing to await; it returns to them at the first
        /// incomplete await.
        /// </summary>
        public static async void FireAndForgetSafeAsync(this Task task)
        {
            try
            {
                await task;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "FireAndForgetSafeAsync exception");
            }
        }
    }
}
