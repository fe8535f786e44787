using System;
using System.Threading.Tasks;
using CyveZo.App.Common.Logging;
using Gandalf.Classes;
using Gandalf.Managers.CommandInformation;
using Gandalf.ViewModels;

namespace Gandalf.Extensions
{
    public static class ActionExtensions
    {
        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger(typeof(ActionExtensions));

        /// <summary>
        /// Runs the action until it completes. After each failure the user is shown the failed
        /// command's text (errorText for any other exception) and the action runs again once the
        /// dialog is closed.
        /// </summary>
        public static async Task TryUntilSuccess(Func<Task> action, StringsIds errorText)
        {
            while (true)
            {
                StringsIds retryText;
                try
                {
                    await action();
                    return;
                }
                catch (CommandFailedException ex)
                {
                    retryText = ex.Text ?? errorText;
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "TryUntilSuccess attempt failed");
                    retryText = errorText;
                }

                var closed = new TaskCompletionSource<bool>();
                DialogViewModel.ShowDialog(retryText, new StringsIds(), completionHandler: _ => closed.TrySetResult(true));
                await closed.Task;
            }
        }
    }
}
