/*
 * Runs a task without the caller awaiting it and logs any exception instead of letting it escape
 * the async void method.
 */
using System;
using System.Threading.Tasks;
using CyveZo.App.Common.Logging;

namespace Gandalf.Extensions
{
    public static class TaskExtensions
    {
        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger(typeof(TaskExtensions));

        public static async void FireAndForgetSafeAsync(this Task task)
        {
            try
            {
                // Catching here keeps the exception from being rethrown onto the caller's
                // synchronization context.
                await task;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "FireAndForgetSafeAsync exception");
            }
        }
    }
}
