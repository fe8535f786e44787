/*
 * Contract reporting whether program-change and volume shortcuts are handled, and asynchronously
 * looking up a shortcut for a program or a mute toggle state.
 */
using Gandalf.Managers.AIAssistantManager;
using System.Threading.Tasks;

namespace Gandalf.Managers.AIAssistantManager
{
    public interface IAIShortcutManager
    {
        bool HandlesProgramChangeShortcuts { get; }
        bool HandlesVolumeShortcuts { get; }
        Task<IAIShortcut> GetShortcutForProgramInformation(ProgramInformation information);
        Task<IAIShortcut> GetShortcutForToggleMute(bool muted);
    }
}
