using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace Gandalf.Droid.Platform.Notifications
{
    /// <summary>
    /// Inteface of notifications handler.
    /// </summary>
    public interface IPushNotificationHandler
    {
        /// <summary>
        /// Handles the message.
        /// </summary>
        /// <param name="message">Message.</param>
        Task HandleMessage([NotNull] IDictionary<string, string> message);
    }
}
