/*
 * Contract that raises Muted events and asynchronously registers a hearing system being muted or
 * unmuted, each giving a boolean result.
 */
using CyveZo.App.Model;
using System;
using System.Threading.Tasks;
using Gandalf.Managers.AIAssistantManager;

namespace Gandalf.Managers.AIAssistantManager
{
    public interface IAIAssistantManagerVolume
    {
        event EventHandler<MutedEventArgs> Muted;
        Task<bool> RegisterHearingSystemMuted(IHearingSystem hearingSystem);
        Task<bool> RegisterHearingSystemUnmuted(IHearingSystem hearingSystem);
    }
}
