/*
 * Contract that adds commands, either given ready-made or built from program-change or mute
 * arguments and handed back to the caller.
 */
using Gandalf.Managers.AIAssistantManager;

namespace Gandalf.Managers.AIAssistantManager
{
    public interface IAIAssistantCommandManager
    {
        void AddCommand(IAIAssistantCommand command);
        IAIAssistantCommand AddCommandChangeProgram(ushort programIndex, string programName, int? favoriteId);
        IAIAssistantCommand AddCommandMute(bool mute);
    }
}
