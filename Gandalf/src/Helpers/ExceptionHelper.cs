/*
 * Runs an action and logs, rather than rethrows, any exception it raises, so the caller carries on
 * as if it returned.
 */
using System;
using CyveZo.App.Common.Logging;

namespace Gandalf.Helpers
{
    public static class ExceptionHelper
    {

        private static readonly ILogger logger = LogProvider.LogManager.GetLogger(typeof(ExceptionHelper));
        /// <summary>
        /// A null action throws inside the try as well and is only logged.
        /// </summary>
        public static void CatchAll(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                logger.Error(ex, $"Caugth exception in the CatchAll wrapper.");
            }
        }
    }
}
