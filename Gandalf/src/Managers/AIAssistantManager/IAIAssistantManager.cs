/*
 * Contract reporting support and enabled state, requesting authorization asynchronously, and
 * raising an event when authorization changes.
 */
using System;
using System.Threading.Tasks;

namespace Gandalf.Managers.AIAssistantManager
{
    public interface IAIAssistantManager
    {
        bool IsSupported { get; }
        bool IsEnabled { get; }
        Task<bool> RequestAuthorization();
        event EventHandler AuthorizationChanged;
    }
}
